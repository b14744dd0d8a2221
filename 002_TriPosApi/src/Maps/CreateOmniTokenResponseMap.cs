using AutoMapper.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    using TriPos.Api.ServiceModels;
    using TriPos.Shared.Models;

    /// <summary>
    /// Maps DTO objects to API objects
    /// </summary>
    public class CreateOmniTokenResponseMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateOmniTokenResponseMap" /> class.
        /// </summary>
        /// <param name="configuration">The mapper configuration.</param>
        public CreateOmniTokenResponseMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Registers the destination maps.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // BinAttributes is ignored, so it is never filled from the token response DTO and
            // stays at the destination's own value. The remaining members are matched by name, and
            // any member with no counterpart keeps its existing value.
            this.CreateMap<CreateTokenResponseDto, CreateOmniTokenResponse>()
                .ForMember(x => x.BinAttributes, opt => opt.Ignore())
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
