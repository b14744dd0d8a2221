using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.Api.Utilities;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Get lane setting request.
    /// </summary>
    [TriPosRoute("/v1/configuration/lanes/serial/{laneId}", "GET",
        "serialLane", Summary = "Retrieve specific serial lane settings")]
    [DataContract(Name = "getSerialLaneRequest")]
    public class GetSerialLaneRequest : ApiRequest, IReturn<GetSerialLaneResponse>, ILaneIdentifier
    {
        /// <summary>
        /// Lane identifier.
        /// </summary>
        [Description("The desired lane ID.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [ApiMember(Name = "laneId",
            ParameterType = "path",
            IsRequired = true,
            DataType = "int",
            Description = "The lane ID.")]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }
    }
}
