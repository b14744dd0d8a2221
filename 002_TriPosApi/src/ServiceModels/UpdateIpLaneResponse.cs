namespace TriPos.Api.ServiceModels
{
    using System;
    using System.Runtime.Serialization;
    using Pipeline.Settings.Models;
    using SelfHostService.swagger;
    using ServiceStack.DataAnnotations;
    using ServiceStack.Web;
    using Shared.Extensions;

    /// <summary>
    /// UpdateIpLaneResponse
    /// </summary>
    [DataContract(Name = "updateIpLaneResponse")]
    public class UpdateIpLaneResponse : IpLane
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateIpLaneResponse"/> class.
        /// </summary>
        /// <param name="webRequest"></param>
        public UpdateIpLaneResponse(IRequest webRequest)
            : base(webRequest)
        {
            // The response inherits the lane fields from IpLane; Type is set to this contract's
            // name so clients can recognise the response.
            this.Type = "updateIpLaneResponse";
        }

        /// <summary>
        /// True if lane was updated successfully and false otherwise.
        /// </summary>
        [DataMember(Name = "laneUpdated")]
        [Description("True if lane was updated successfully and false otherwise.")]
        [Parameters(Max = "5")]
        public bool LaneUpdated { get; set; }
    }
}
