/*
 * Request model for authorizing an amount against a stored payment account, returning a
 * PaymentAccountAuthorizationResponse. The account is named by the {paymentAccountId} path
 * segment. The body carries the amounts, the lane, optional reference fields, the cardholder
 * address and healthcare amounts. It also carries a configuration section whose values override
 * the config file for this request only. Through IHealthcareRequest and IPaymentAccountRequest,
 * shared processing code can handle this request alongside other healthcare and payment-account
 * requests. Settings left unset in Configuration are filled later from the lane's configuration by
 * RequestConfiguration.OverwriteRequestConfigWithLaneConfigIfNull.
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
    /// This is the only route for this model, and it is POST only. The 401 note says the acceptor,
    /// account, token and terminal credentials must come from the HTTP headers or the config file.
    /// A request lacking them fails before any authorization is attempted.
    /// </summary>
    [DataContract(Name = "paymentAccountAuthorizationRequest")]
    [TriPosRoute("/v1/authorization/{paymentAccountId}", "POST", "paymentAccountAuthorization", ExpressMethods = "CreditCardAuthorization", Summary = "Creates a new payment account authorization based on the passed in amounts")]
    [ApiResponse(System.Net.HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class PaymentAccountAuthorizationRequest : ApiRequest, IReturn<PaymentAccountAuthorizationResponse>, IHealthcareRequest, IPaymentAccountRequest
    {
        /// <summary>
        /// Apart from Configuration, every property starts at its type default: amounts at 0,
        /// strings, Address and Healthcare at null.
        /// </summary>
        public PaymentAccountAuthorizationRequest()
        {
            // A fresh RequestConfiguration has AllowPartialApprovals and
            // CheckForDuplicateTransactions null, so a request built without a configuration
            // section still has an object to which the lane's defaults can later be applied.
            this.Configuration = new RequestConfiguration();
        }

        /// <summary>
        /// The payment account ID
        /// </summary>
        [DataMember(Name = "paymentAccountId", IsRequired = true)]
        [ApiMember(ParameterType = "path", IsRequired = true, DataType = "string", Name = "paymentAccountId", Description = "The payment account ID.")]
        [Parameters(Max = "50")]
        public string PaymentAccountId { get; set; }

        /// <summary>
        /// The cardholder address.
        /// </summary>
        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        public Address Address { get; set; }

        /// <summary>
        /// Request level configuration values. If any value is not included, the defaults from the config file are used.
        /// <a href='../help/kb/gateway-service-configuration.html#data-management-gateway'>more&raquo;</a>
        /// </summary>
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        [Parameters]
        public RequestConfiguration Configuration { get; set; }

        ///<summary>
        /// Convenience fee charged for the transaction.
        ///</summary>
        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged")]
        [Parameters(DefaultParam = "0.00", Max = "10")]
        public decimal ConvenienceFeeAmount { get; set; }

        ///<summary>
        /// Tip charged for the transaction.
        ///</summary>
        [DataMember(Name = "tipAmount")]
        [Description("The tip amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged.")]
        [Parameters(DefaultParam = "0.00", Max = "12")]
        public decimal TipAmount { get; set; }

        ///<summary>
        /// The transaction amount excluding tip or convenience fee.
        ///</summary>
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [Parameters(DefaultParam = "0.00", Max = "10")]
        public decimal TransactionAmount { get; set; }


        /// <summary>
        /// The lane ID.
        /// </summary>
        [Description("Specifies which lane to use for the card sale.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [Parameters]
        public int LaneId { get; set; }

        /// <summary>
        /// Clerk number.
        /// </summary>
        [DataMember(Name = "clerkNumber", IsRequired = false)]
        [Description("An optional clerk number for reference.")]
        [Parameters(Max = "10")]
        public string ClerkNumber { get; set; }

        /// <summary>
        /// The user defined reference number
        /// </summary>
        [DataMember(Name = "referenceNumber", IsRequired = false)]
        [Description("A user defined reference number.")]
        [Parameters(Max = "50")]
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Shift ID
        /// </summary>
        [DataMember(Name = "shiftId", IsRequired = false)]
        [Description("An optional shift id for reference.")]
        [Parameters(Max = "10")]
        public string ShiftId { get; set; }

        /// <summary>
        /// Ticket number.
        /// </summary>
        [DataMember(Name = "ticketNumber", IsRequired = false)]
        [Description("An optional ticket number.")]
        [Parameters(Max = "50")]
        public string TicketNumber { get; set; }

        /// <summary>
        /// The healthcare section that contains all applicable healthcare-qualified amounts. <a href='../help/kb/healthcare.html'>more&raquo;</a>
        /// </summary>
        [DataMember(Name = "healthcare", IsRequired = false)]
        [Description("The healthcare section that contains all applicable healthcare-qualified amounts. <a href='../help/kb/healthcare.html'>more&raquo;</a>")]
        [Parameters]
        public Healthcare Healthcare { get; set; }
    }
}
