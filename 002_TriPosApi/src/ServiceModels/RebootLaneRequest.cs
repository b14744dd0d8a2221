/*
 * Describes the POST /v1/reboot request, which carries just a lane ID, and declares
 * RebootLaneResponse as its reply through IReturn. The lane-locking and rebooting interfaces add
 * no members in this class, which inherits its remaining data from ApiRequest.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Net;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/reboot", "POST", "Reboot", Summary = "Reboots a specified lane", Notes = "Use the reboot endpoint to reboot a specified PIN pad. See <a href='../help/kb/reboot.html'>reboot documentation</a> for more information.")]
    [ApiResponse(HttpStatusCode.NotFound, "Returned if the laneId is not valid")]
    [ApiResponse(HttpStatusCode.BadRequest, "Returned if the laneId is null or 0")]
    [ApiResponse(HttpStatusCode.InternalServerError, "Returned if the PIN pad is disconnected or lane is already in use")]
    [DataContract(Name = "rebootLaneRequest")]
    public class RebootLaneRequest : ApiRequest, ILaneLockingRequest, IReturn<RebootLaneResponse>, IRebootingRequest
    {
        /// <summary>
        /// LaneId is a non-nullable int, so an omitted value deserializes as 0, which the declared
        /// BadRequest response covers along with a missing lane.
        /// </summary>
        [Description("The desired lane ID. The lane ID should be a maximum of six digits long.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [ApiAllowableIntValues("LaneId", typeof(int))]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }
    }
}
