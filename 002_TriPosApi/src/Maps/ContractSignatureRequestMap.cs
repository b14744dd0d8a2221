using AutoMapper.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    using TriPos.Api.ServiceModels;

    /// <summary>
    /// Maps DTO objects to API objects.
    /// </summary>
    public class ContractSignatureRequestMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContractSignatureRequestMap" /> class.
        /// </summary>
        /// <param name="configuration">The mapper configuration.</param>
        public ContractSignatureRequestMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Registers the destination maps.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // The public lane signature request is copied by matching member names into the
            // internal contract request. Any contract member without a same-named source member
            // keeps its existing value.
            this.CreateMap<GetLaneSignatureRequest, ContractSignatureRequest>().ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
