/*
 * Returns an updated serial lane: it inherits the lane data from SerialLane, sets its own Type
 * string, and adds a flag telling whether the update took effect.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "updateSerialLaneResponse")]
    public class UpdateSerialLaneResponse : SerialLane
    {
        public UpdateSerialLaneResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "updateSerialLaneResponse";
        }

        [DataMember(Name = "laneUpdated")]
        [Description("True if lane was updated successfully and false otherwise.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool LaneUpdated { get; set; }
    }
}
