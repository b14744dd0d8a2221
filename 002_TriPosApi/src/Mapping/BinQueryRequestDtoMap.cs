/*
 * Registers AutoMapper maps onto BinQueryRequestDto from the host, application and credentials
 * configuration sections. The configuration is passed to the MapConfigurationBase constructor, and
 * RegisterDestinationMaps is where the maps are created.
 */
using AutoMapper.Configuration;
using TriPos.Shared.Configuration;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Api.Mapping
{
    public class BinQueryRequestDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BinQueryRequestDtoMap"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public BinQueryRequestDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        /// <inheritdoc />
        public override void RegisterDestinationMaps()
        {
            // ForAllOtherMembers sets UseDestinationValue on every member not configured
            // otherwise, telling AutoMapper to use the destination object's existing value for
            // those members.
            CreateMap<HostConfig, BinQueryRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            CreateMap<ApplicationSection, BinQueryRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
            
            CreateMap<CredentialsSection, BinQueryRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
