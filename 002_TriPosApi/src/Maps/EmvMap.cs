/*
 * Registers AutoMapper maps into the service-model Emv from both an EmvDto and an
 * EmvConfiguration.
 */
using AutoMapper.Configuration;
using TriPos.Shared.Configuration;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using Emv = TriPos.Api.ServiceModels.Emv;

namespace TriPos.Api.Maps
{
    public class EmvMap : MapConfigurationBase
    {
        public EmvMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // Both maps share the Emv destination and set every member to UseDestinationValue, so
            // one Emv instance can be filled from each source.
            CreateMap<EmvDto, Emv>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            CreateMap<EmvConfiguration, Emv>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
