/*
 * Request model for creating a card account token on a lane: it carries the lane, a reference
 * number, the expiration month and year, an optional cardholder address, manual-entry and
 * security-code options, and a section of per-request configuration overrides. Two routes map to
 * this same operation, and the older credit path's summary marks it deprecated. The class also
 * marks itself as a lane-locking request and declares the response type the service returns for
 * it.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "createPaymentAccountCreditRequest")]
    [TriPosRoute("/v1/paymentAccount/credit", "POST", "paymentAccountCredit", ExpressMethods = "PaymentAccountCreate", Summary = "[Deprecated] Use /v1/paymentAccount instead")]
    [TriPosRoute("/v1/paymentAccount", "POST", "paymentAccountCredit", ExpressMethods = "PaymentAccountCreate", Summary = "Creates a card account token based on the given data")]
    [ApiResponse(System.Net.HttpStatusCode.Unauthorized, @"Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class CreatePaymentAccountCreditRequest : ApiRequest, IReturn<CreatePaymentAccountCreditResponse>, ILaneLockingRequest
    {
        [DataMember(Name = "address", IsRequired = false)]
        [Parameters(Max = "", DefaultParam = "")]
        [Description("The cardholder address information for the transaction.")]
        public Address Address { get; set; }

        [Description("The expiration month.")]
        [DataMember(Name = "expirationMonth")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationMonth { get; set; }

        [Description("The expiration year.")]
        [DataMember(Name = "expirationYear")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationYear { get; set; }

        /// <summary>
        /// LaneId is an int, so an omitted value arrives as 0 rather than null, even though it is
        /// marked required.
        /// </summary>
        [Description("The lane ID.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        [DataMember(Name = "paymentAccountReferenceNumber", IsRequired = true)]
        [Description("The payment account reference number")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string PaymentAccountReferenceNumber { get; set; }

        /// <summary>
        /// The wire name invokeManualEntry maps to the property InokeManualEntry; serializers match
        /// on the DataMember name, so renaming the property leaves the JSON unchanged while
        /// changing Name does not.
        /// </summary>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description(" Invokes manual card entry.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool InokeManualEntry { get; set; }

        /// <summary>
        /// Unlike InokeManualEntry this option is a string, so the default 'false' is text and
        /// whatever the client sends is kept as is.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsCscSupported { get; set; }

        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public TokenRequestConfiguration Configuration { get; set; }
    }
}
