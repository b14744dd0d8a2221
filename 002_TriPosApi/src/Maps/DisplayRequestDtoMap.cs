using AutoMapper.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    using TriPos.Api.ServiceModels;
    using TriPos.Shared.Models;

    /// <summary>
    /// The Display Request Dto map class for <see cref="AutoMapper" />.
    /// </summary>
    public class DisplayRequestDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayRequestDtoMap" /> class.
        /// </summary>
        /// <param name="configuration">The mapper configuration.</param>
        public DisplayRequestDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Registers the destination maps.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // The display request is copied onto its DTO by matching member names. Members that
            // exist only on the DTO keep whatever value they already hold.
            this.CreateMap<DisplayRequest, DisplayRequestDto>().ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
