/*
 * Request for deleting a lane by ID. The IP and serial lane DELETE routes both bind to this one
 * type, and the {laneId} path segment fills LaneId. Because the routes share the type, the lane
 * kind in the route is not a field here, and the response attribute declares BadRequest when it
 * does not match the stored lane.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Net;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/configuration/lanes/ip/{laneId}", "DELETE", "ipLane", Summary = "Delete ip lanes settings for lane with laneId")]
    [TriPosRoute("/v1/configuration/lanes/serial/{laneId}", "DELETE", "serialLane", Summary = "Delete serial lanes settings for lane with laneId")]
    [DataContract(Name = "deleteLaneRequest")]
    [ApiResponse(HttpStatusCode.BadRequest, "Returned if the type of lane being deleted does not match the type of lane in the request URL (i.e. deleting a serial lane from the /v1/configuration/lanes/ip/{laneId} endpoint).")]
    public class DeleteLaneRequest : ApiRequest, IReturn<DeleteLaneResponse>, ILaneLockingRequest
    {
        [DataMember(Name = "laneId", IsRequired = true)]
        [Description("The lane ID.")]
        [Parameters(Max = "", DefaultParam = "")]
        [ApiMember(Name = "laneId", ParameterType = "path", IsRequired = true, DataType = "int", Description = "The lane ID.")]
        public int LaneId { get; set; }

        public DeleteLaneRequest()
        {
        }
    }
}
