/*
 * Serial counterpart of the IP lane creation response. It extends SerialLane, names itself
 * createSerialLaneResponse and reports through LaneCreated whether the lane was created.
 */
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "createSerialLaneResponse")]
    public class CreateSerialLaneResponse : SerialLane
    {
        public CreateSerialLaneResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "createSerialLaneResponse";
        }

        [DataMember(Name = "laneCreated")]
        [Description("True if lane was created successfully and false otherwise.")]
        [SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "")]
        public bool LaneCreated { get; set; }
    }
}
