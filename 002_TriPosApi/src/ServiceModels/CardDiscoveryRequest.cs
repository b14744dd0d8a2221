/*
 * Bound from a GET on either card discovery route, one marked deprecated. It answers with a
 * CardResponse, whose links include the card discovery link. Outside the cloud environment it adds
 * one card link per configured lane; in the cloud it adds one per lane ID returned for this
 * request's lane identifier.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/pinpad/card", "GET", "card", Summary = "[Deprecated] Use /v1/card instead")]
    [TriPosRoute("/v1/card", "GET", "card", Summary = "Return a list of the triPOS Card endpoints")]
    [DataContract(Name = "cardDiscoveryRequest")]
    public class CardDiscoveryRequest : ApiRequest, IReturn<CardResponse>, ILaneIdentifier
    {
        /// <summary>
        /// An int, so an omitted laneId binds as 0 rather than null.
        /// </summary>
        [Description("Specifies which lane to use.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [Parameters(DefaultParam = "", Max = "")]
        public int LaneId { get; set; }
    }
}
