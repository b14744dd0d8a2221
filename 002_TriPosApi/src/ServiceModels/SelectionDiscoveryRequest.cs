/*
 * Declares the GET /v1/selection request, whose only member is the lane ID. Because it implements
 * ILaneIdentifier, it can itself be passed to SelectionDiscoveryResponse as the lane identifier
 * that response takes.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "selectionDiscoveryRequest")]
    [TriPosRoute("/v1/selection", "GET", "selection", Summary = "The list of links for the selection endpoints including only lanes with a pinpad capable of selection entry")]
    public class SelectionDiscoveryRequest : ApiRequest, IReturn<SelectionDiscoveryResponse>, ILaneIdentifier
    {
        /// <summary>
        /// An int, so a missing laneId reads as 0.
        /// </summary>
        [Description("Specifies which lane to use.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }
    }
}
