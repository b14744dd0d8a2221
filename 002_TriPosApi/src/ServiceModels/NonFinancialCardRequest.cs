/*
 * Request model for reading a non-financial card (such as a loyalty or gift card) on one lane,
 * returning a NonFinancialCardResponse. The lane comes from the {laneId} path segment. The
 * invokeManualEntry and isCscSupported options come from the query string, and both default to
 * "false" in the generated docs. The ApiResponse attribute records that the service answers 404
 * when the read yields no non-financial data.
 */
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
    /// Both routes bind to this same class, so the deprecated pinpad path behaves like the current
    /// one. Each route must keep the {laneId} placeholder, because LaneId is declared as a path
    /// parameter.
    /// </summary>
    [TriPosRoute("/v1/pinpad/card/nonfinancial/{laneId}", "GET", "nonFinancialCard", Summary = "[Deprecated] Use /v1/card/nonfinancial/{laneId} instead")]
    [TriPosRoute("/v1/card/nonfinancial/{laneId}", "GET", "nonFinancialCard", Summary = "Get non-financial card info")]
    [DataContract(Name = "nonFinancialCardRequest")]
    [ApiResponse(System.Net.HttpStatusCode.NotFound, "If no 'non-financial' data can be found when the card is swiped, tripos returns an HTTP status code of 404.")]
    public class NonFinancialCardRequest : ApiRequest, IReturn<NonFinancialCardResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// The lane ID.
        /// </summary>
        [DataMember(Name = "laneId", IsRequired = true)]
        [ApiMember(Name = "laneId", ParameterType = "path", IsRequired = true, DataType = "int", Description = "The lane ID.")]
        [Description("The lane ID.")]
        [Parameters]
        public int LaneId { get; set; }

        /// <summary>
        /// Invokes manual entry.
        /// </summary>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [ApiMember(Name = "invokeManualEntry", ParameterType = "query", IsRequired = false, DataType = "boolean", Description = "The flag that invokes manual entry directly.")]
        [Description(" Invokes manual card entry.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool InokeManualEntry { get; set; }

        /// <summary>
        /// Invokes prompt for cardholder to enter card security code for manual keyed card entry
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [ApiMember(Name = "isCscSupported", ParameterType = "query", IsRequired = false, DataType = "string", Description = "Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsCscSupported { get; set; }
    }
}
