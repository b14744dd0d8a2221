using AutoMapper.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    using TriPos.Api.ServiceModels;
    using TriPos.Shared.Models;

    /// <summary>
    /// The idle request dto map for Automapper.
    /// </summary>
    public class IdleRequestDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdleRequestDtoMap" /> class.
        /// </summary>
        /// <param name="configuration">The mapper configuration.</param>
        public IdleRequestDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Registers the destination maps.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // The idle request is copied onto the DTO by matching member names. DTO members
            // without a source counterpart retain their current value.
            this.CreateMap<IdleRequest, IdleRequestDto>().ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
