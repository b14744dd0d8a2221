/*
 * Request for GET /v1/status/lane/{laneId}. The lane number is bound from the URL path into
 * LaneId, and the request is answered with a LaneStatusResponse. It also implements
 * ILaneIdentifier and IRequestId, so code that works on those interfaces can handle it.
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
    [DataContract(Name = "laneStatusRequest")]
    [TriPosRoute("/v1/status/lane/{laneId}", "GET", "laneStatus", Summary = "Returns the current status of the given lane")]
    public class LaneStatusRequest : ApiRequest, IReturn<LaneStatusResponse>, ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// The lane is identified by this integer path value, which is marked as required in both
        /// the data contract and the API metadata.
        /// </summary>
        [Description("The desired lane ID.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [ApiMember(Name = "laneId", ParameterType = "path", IsRequired = true, DataType = "int", Description = "The lane ID.")]
        [Parameters]
        public int LaneId { get; set; }
    }
}
