using AutoMapper.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    using TriPos.Api.ServiceModels;
    using TriPos.Shared.Models;

    /// <summary>
    /// Maps DTO objects to API objects.
    /// </summary>
    public class GetLaneSignatureResponseMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetLaneSignatureResponseMap" /> class.
        /// </summary>
        /// <param name="configuration">The mapper configuration.</param>
        public GetLaneSignatureResponseMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Registers the destination maps.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // Members of the signature response DTO are copied by matching name onto the public
            // lane signature response. Destination members with no counterpart keep their current
            // value instead of being cleared.
            this.CreateMap<RequestContractSignatureResponseDto, GetLaneSignatureResponse>().ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
