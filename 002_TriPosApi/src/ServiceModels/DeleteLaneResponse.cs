/*
 * Response for a lane deletion, named deleteLaneResponse. LaneDeleted is a plain bool, so it reads
 * false unless it is set to true.
 */
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "deleteLaneResponse")]
    public class DeleteLaneResponse : ApiResponse
    {
        public DeleteLaneResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "deleteLaneResponse";
        }

        [DataMember(Name = "laneDeleted")]
        [Description("True if lane was deleted false otherwise.")]
        [SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "")]
        public bool LaneDeleted { get; set; }
    }
}
