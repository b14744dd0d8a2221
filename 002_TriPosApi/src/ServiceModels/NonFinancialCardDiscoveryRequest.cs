using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{

    /// <summary>
    /// Request DTO for the non-financial card discovery endpoints
    /// </summary>
    [TriPosRoute("/v1/pinpad/card/nonfinancial", "GET", "nonFinancialCard", Summary = "[Deprecated] Use /v1/card/nonfinancial instead")]
    [TriPosRoute("/v1/card/nonfinancial", "GET", "nonFinancialCard", Summary = "Return a list of the triPOS NonFinancialCard endpoints")]
    [DataContract(Name = "nonFinancialCardDiscoveryRequest")]
    public class NonFinancialCardDiscoveryRequest : ApiRequest, IReturn<NonFinancialCardResponse>, ILaneIdentifier
    {
            /// <summary>
            /// The lane ID.
            /// </summary>
            [DataMember(Name = "laneId", IsRequired = true)]
            [Description("Specifies which lane to use.")]
            [Parameters]
            public int LaneId { get; set; }
    }
}
