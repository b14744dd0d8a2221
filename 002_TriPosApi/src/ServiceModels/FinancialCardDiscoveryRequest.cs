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
    /// Request DTO for the financial card discovery endpoints
    /// </summary>
    [TriPosRoute("/v1/pinpad/card/financial", "GET", "financialCard", Summary = "[Deprecated] Use /v1/card/financial instead")]
    [TriPosRoute("/v1/card/financial", "GET", "financialCard", Summary = "Return a list of the triPOS FinancialCard endpoints")]
    [DataContract(Name = "financialCardDiscoveryRequest")]
    public class FinancialCardDiscoveryRequest : ApiRequest, IReturn<FinancialCardResponse>, ILaneIdentifier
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
