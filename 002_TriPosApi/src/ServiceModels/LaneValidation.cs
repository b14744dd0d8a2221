/*
 * Carries one lane ID, serialized under the contract name laneValidation with the single member
 * laneId.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "laneValidation")]
    public class LaneValidation
    {
        [DataMember(Name = "laneId")]
        [Description("The ID of the lane to validate.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }
    }
}
