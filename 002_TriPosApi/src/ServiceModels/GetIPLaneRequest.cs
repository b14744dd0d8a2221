/*
 * Defines the GET /v1/configuration/lanes/ip/{laneId} contract; its response reuses the IpLane
 * shape and changes only its type name.
 */
using System;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using ServiceStack;
using ServiceStack.Web;
using TriPos.Shared.Configuration;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Extensions;
using TriPos.Shared.Web;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Implementing ILaneIdentifier exposes LaneId to shared code that works on any request naming
    /// a lane.
    /// </summary>
    [DataContract(Name = "getIpLaneRequest")]
    [TriPosRoute("/v1/configuration/lanes/ip/{laneId}", "GET", "ipLane", Summary = "Retrieve specific IP lane settings")]
    public class GetIpLaneRequest : ApiRequest, IReturn<GetIpLaneResponse>, ILaneIdentifier
    {
        /// <summary>
        /// Bound from the path segment of the route, as the ApiMember ParameterType of path states.
        /// </summary>
        [DataMember(Name = "laneId", IsRequired = true)]
        [ApiMember(Name = "laneId", ParameterType = "path", IsRequired = true, DataType = "int", Description = "The lane ID.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "", DefaultParam = "")]
        [Description("The desired lane ID.")]
        public int LaneId { get; set; }
    }

    [DataContract(Name = "getIpLaneResponse")]
    public class GetIpLaneResponse : IpLane
    {
        public GetIpLaneResponse(IRequest webRequest)
            : base(webRequest)
        {
            // Sets this response's type discriminator after the IpLane base constructor has run.
            Type = "getIpLaneResponse";
        }
    }

}
