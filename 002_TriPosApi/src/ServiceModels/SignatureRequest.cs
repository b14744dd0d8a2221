/*
 * Requests the signature endpoint links for a given lane through GET /v1/signature.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/signature", "GET", "signature", Summary = "The list of links for the signature endpoints including only lanes with a pinpad capable of signature entry")]
    [DataContract(Name="signatureRequest")]
    public class SignatureRequest : ApiRequest, IReturn<SignatureResponse>, ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// Required and bound from the request; it identifies the lane.
        /// </summary>
        [Description("Specifies which lane to use.")]
        [DataMember(Name ="laneId", IsRequired = true)]
        [Parameters()]
        public int LaneId { get;  set; }
    }
}
