/*
 * The response to the lane status request, carrying the lane's current LaneStatus under the JSON
 * name "laneStatus". Its constructor sets Type to "laneStatusResponse".
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Pipeline.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "laneStatusResponse")]
    public class LaneStatusResponse : ApiResponse
    {
        public LaneStatusResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "laneStatusResponse";
        }

        [Description("The status of the lane.")]
        [DataMember(Name = "laneStatus")]
        [Parameters(Max = "32")]
        public LaneStatus Status { get; set; }
    }
}
