/*
 * Describes a POST that creates a Paymetric token from a card presented on a lane. It carries the
 * lane, the Paymetric vault ID and manual-entry options. It also has an optional configuration
 * block whose values replace those from triPOS.config for this request only. As an
 * ILaneLockingRequest it targets a single lane. It answers with a CreatePaymetricTokenResponse.
 * The 401 case covers credentials missing from both the request headers and the config file.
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

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Token data request data transfer object.
    /// </summary>
    [TriPosRoute("/v1/token/paymetric", "POST", "createPaymetricToken", ExpressMethods = "TokenCreate", Summary = "Creates a Paymetric token based on a card swipe", Notes = "This endpoint is for swipe capable paymetric token creation.")]
    [DataContract(Name = "createPaymetricTokenRequest")]
    [ApiResponse(HttpStatusCode.InternalServerError, "The token could not be created with the card used.")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class CreatePaymetricTokenRequest : ApiRequest, IReturn<CreatePaymetricTokenResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// The Device ID of the Lane
        /// </summary>
        /// <example>410100000</example>
        [DataMember(Name = "laneId", IsRequired = true)]
        [Description("Specifies which lane to use.")]
        [Parameters(DefaultParam = "", Max = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// Gets the vault id.
        /// </summary>
        /// <value>The vault id.</value>
        [DataMember(Name = "vaultId", IsRequired = true)]
        [Description("The Vault ID with Paymetric.")]
        [Parameters(DefaultParam = "", Max = "10")]
        public string VaultId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [inoke manual entry].
        /// </summary>
        /// <value><c>true</c> if [inoke manual entry]; otherwise, <c>false</c>.</value>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description(" Invokes manual card entry.")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool InokeManualEntry { get; set; }
        /// <summary>
        /// Kept as a string rather than a bool, so any text binds; the default shown to clients is
        /// the text "false".
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [Parameters(DefaultParam = "false", Max = "5")]
        public string IsCscSupported { get; set; }

        /// <summary>
        /// Optional and left null when the body omits it. Only values placed here override
        /// triPOS.config, so fields left unset within it keep their configured values.
        /// </summary>
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public TokenRequestConfiguration Configuration { get; set; }
    }
}
