/*
 * Describes the POST request that returns one lane's PIN pad to its idle screen, and the lane ID
 * is its only member. IReturn<IdleResponse> names the response, and the class implements
 * ILaneLockingRequest. The ApiResponse attributes document a bad request for an invalid or busy
 * lane and a server error for a disconnected PIN pad.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Net;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "idleRequest")]
    [ApiResponse(HttpStatusCode.BadRequest, "Returned if the laneId is not valid or the lane is already in use")]
    [ApiResponse(HttpStatusCode.InternalServerError, "Returned if the PIN pad is disconnected")]
    [TriPosRoute("/v1/idle", "POST", "idle", Summary = "Displays the idle screen on the specified PIN pad.", Notes = "Use the idle endpoint to return the PIN pad to the idle screen. See <a href='../help/kb/idle.html'>idle documentation</a> for more information.")]
    public class IdleRequest : ApiRequest, IReturn<IdleResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// Required for serialization, and as an int it has no null state.
        /// </summary>
        [Description("Specifies which lane to use.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [swagger.Parameters]
        public int LaneId { get; set; }
    }
}
