namespace TriPos.Api.ServiceModels
{
    using System.Runtime.Serialization;
    using Common;
    using SelfHostService.swagger;
    using ServiceStack;
    using ServiceStack.DataAnnotations;
    using Shared.Common;
    using Shared.Requests;

    /// <summary>
    /// UpdatePaymentAccountCreditRequest
    /// </summary>
    [TriPosRoute("/v1/paymentAccount/{paymentAccountId}/credit", "PUT", "paymentAccountCredit", ExpressMethods = "PaymentAccountUpdate", Summary = "[Deprecated] Use /v1/paymentAccount/{paymentAccountId} instead")]
    [TriPosRoute("/v1/paymentAccount/{paymentAccountId}", "PUT", "paymentAccountCredit", ExpressMethods = "PaymentAccountUpdate", Summary = "Updates a payment account based on the given data")]
    [DataContract(Name = "updatePaymentAccountCreditRequest")]
    [ApiResponse(System.Net.HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class UpdatePaymentAccountCreditRequest : ApiRequest, IReturn<UpdatePaymentAccountCreditResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// The cardholder address information for the transaction.
        /// </summary>
        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        public Address Address { get; set; }

        /// <summary>
        /// The expiration month.
        /// </summary>
        [Description("The expiration month.")]
        [DataMember(Name = "expirationMonth")]
        [Parameters(Max = "2")]
        public string ExpirationMonth { get; set; }

        /// <summary>
        /// The expiration year.
        /// </summary>
        [Description("The expiration year.")]
        [DataMember(Name = "expirationYear")]
        [Parameters(Max = "2")]
        public string ExpirationYear { get; set; }

        /// <summary>
        /// The Lane ID.
        /// </summary>
        [Description("The Lane ID.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [Parameters]
        public int LaneId { get; set; }

        /// <summary>
        /// The payment account ID to update.
        /// </summary>
        [ApiMember(Name = "paymentAccountId", ParameterType = "path", DataType = "string", IsRequired = true, Description = "The payment account ID to update.")]
        [Description("The payment account ID to update.")]
        [DataMember(Name = "paymentAccountId", IsRequired = true)]
        [Parameters(Max = "50")]
        public string PaymentAccountId { get; set; }

        /// <summary>
        /// The payment account reference number
        /// </summary>
        [Description("The payment account reference number")]
        [DataMember(Name = "paymentAccountReferenceNumber", IsRequired = true)]
        [Parameters(Max = "50")]
        public string PaymentAccountReferenceNumber { get; set; }

        /// <summary>
        /// The value that is passed in for UpdateCardData.
        /// Should be true or false.
        /// </summary>
        [Description("The value that is passed in for UpdateCardData. Should be true or false.")]
        [DataMember(Name = "updateCardData", IsRequired = true)]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? UpdateCardData { get; set; }

        /// <summary>
        /// Invokes manual card entry.
        /// </summary>
        [Description(" Invokes manual card entry.")]
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool InokeManualEntry { get; set; }

        /// <summary>
        /// Any value included in this section will override the corresponding value set in the triPOS.config
        /// </summary>
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        [DataMember(Name = "configuration", IsRequired = false)]
        public TokenRequestConfiguration Configuration { get; set; }
    }
}
