using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.Api.Utilities;
using TriPos.Shared.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Gets financial card information.
    /// </summary>
    [TriPosRoute("/v1/pinpad/card/financial/{laneId}", "GET",
        "financialCard", Summary = "[Deprecated] Use /v1/card/financial/{laneId} instead")]
    [TriPosRoute("/v1/card/financial/{laneId}", "GET",
        "financialCard", Summary = "Get financial card info")]
    [DataContract(Name = "financialCardRequest")]
    [ApiResponse(HttpStatusCode.NotFound, "Returned if no financial data can be found when the card is swiped.")]
    public class FinancialCardRequest : ApiRequest, IReturn<FinancialCardResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// Lane id.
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

        /// <summary>
        /// IsEncryptedDataNeeded flag.
        /// </summary>
        [DataMember(Name = "isEncryptedDataNeeded", IsRequired = false)]
        [Description("The flag that indicates if encrypted card data needs to be obtained.")]
        [ApiMember(Name = "isEncryptedDataNeeded",
           ParameterType = "query",
           IsRequired = false,
           DataType = "boolean",
           Description = "The flag that indicates if encrypted card data needs to be obtained.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool IsEncryptedDataNeeded { get; set; }

        /// <summary>
        /// Invokes manual card entry.
        /// </summary>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description(" Invokes manual card entry.")]
        [ApiMember(Name = "invokeManualEntry",
            ParameterType = "query",
            IsRequired = false,
            DataType = "boolean",
            Description = "The flag that invokes manual entry directly.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool InokeManualEntry { get; set; }

        /// <summary>
        /// Invokes prompt for cardholder to enter card security code for manual keyed card entry.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [ApiMember(Name = "isCscSupported",
            ParameterType = "query",
            IsRequired = false,
            DataType = "string",
            Description = "Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsCscSupported { get; set; }
    }
}
