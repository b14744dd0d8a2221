/*
 * Binds a GET that reads card information on one lane. The laneId comes from the path and the
 * option flags from the query string, under a current and a deprecated route. As an
 * ILaneLockingRequest it targets one lane. The declared 404 covers a swipe that yields no data.
 */
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/pinpad/card/{laneId}", "GET", "card", Summary = "[Deprecated] Use /v1/card/{laneId} instead")]
    [TriPosRoute("/v1/card/{laneId}", "GET", "card", Summary = "Get card info")]
    [DataContract(Name = "cardRequest")]
    [ApiResponse(HttpStatusCode.NotFound, "If no data can be found when the card is swiped, tripos returns an HTTP status code of 404.")]
    public class CardRequest : ApiRequest, IReturn<CardResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// Required path segment. Both routes place it in the URL, so a request without it does not
        /// match either route.
        /// </summary>
        [Description("The lane ID.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [ApiMember(Name = "laneId", ParameterType = "path", DataType = "int", IsRequired = true, Description = "The lane ID.")]
        [Parameters(DefaultParam = "", Max = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// Omitted query flags bind to false, so encrypted data is requested only when the caller
        /// sends true.
        /// </summary>
        [Description("The flag that indicates if encrypted card data needs to be obtained.")]
        [DataMember(Name = "isEncryptedDataNeeded", IsRequired = false)]
        [ApiMember(Name = "isEncryptedDataNeeded", ParameterType = "query", DataType = "boolean", IsRequired = false, Description = "The flag that indicates if encrypted card data needs to be obtained.")]
        [Parameters(DefaultParam = "false", Max = "5")]
        public bool IsEncryptedDataNeeded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [inoke manual entry].
        /// </summary>
        /// <value><c>true</c> if [inoke manual entry]; otherwise, <c>false</c>.</value>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description(" Invokes manual card entry.")]
        [ApiMember(Name = "invokeManualEntry", ParameterType = "query", DataType = "boolean", IsRequired = false, Description = "The flag that invokes manual entry directly.")]
        [Parameters(DefaultParam = "false", Max = "5")]
        public bool InokeManualEntry { get; set; }

        /// <summary>
        /// Declared as a string rather than a bool, here and in the Swagger metadata. Any text
        /// therefore binds without a conversion error, and the default is the text "false", not a
        /// boolean.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [ApiMember(Name = "isCscSupported", ParameterType = "query", DataType = "string", IsRequired = false, Description = "Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [Parameters(DefaultParam = "false", Max = "5")]
        public string IsCscSupported { get; set; }
    }
}
