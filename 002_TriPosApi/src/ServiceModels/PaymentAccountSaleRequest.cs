/*
 * Defines the request and response for charging a stored payment account by its ID through POST
 * /v1/sale/{paymentAccountId}. The request carries the amounts, the lane, optional reference
 * fields, an address, healthcare amounts and a per-request configuration that overrides the config
 * file. It also implements IHealthcareRequest and IPaymentAccountRequest. The response carries the
 * processor's amounts and identifiers, and once the sale is approved it adds links to follow-up
 * return, reversal and void calls.
 */
using ServiceStack.DataAnnotations;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "paymentAccountSaleRequest")]
    [TriPosRoute("/v1/sale/{paymentAccountId}", "POST", "paymentAccountSale", Summary = "Creates a new payment account sale based on the passed in amounts", ExpressMethods = "CreditCardSale")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class PaymentAccountSaleRequest : ApiRequest, IReturn<PaymentAccountSaleResponse>, IHealthcareRequest, IPaymentAccountRequest
    {
        /// <summary>
        /// Configuration is created here, so a request whose body omits the configuration section
        /// still holds a non-null override object with nothing set.
        /// </summary>
        public PaymentAccountSaleRequest()
        {
            Configuration = new RequestConfiguration();
        }

        /// <summary>
        /// Bound from the route's path segment, so the ID in the URL decides which stored account
        /// is charged.
        /// </summary>
        [DataMember(Name = "paymentAccountId", IsRequired = true)]
        [ApiMember(ParameterType = "path", IsRequired = true, DataType = "string", Name = "paymentAccountId", Description = "The payment account ID.")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string PaymentAccountId { get; set; }

        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        [Parameters(Max = "", DefaultParam = "")]
        public Address Address { get; set; }

        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        [Parameters(Max = "", DefaultParam = "")]
        public RequestConfiguration Configuration { get; set; }

        /// <summary>
        /// Non-nullable, so an omitted fee and a fee of 0 both read as 0 and cannot be told apart.
        /// </summary>
        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal ConvenienceFeeAmount { get; set; }

        [DataMember(Name = "tipAmount")]
        [Description("The tip amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged.")]
        [Parameters(Max = "12", DefaultParam = "0.00")]
        public decimal TipAmount { get; set; }

        /// <summary>
        /// Marked required, but as a plain decimal it has no null state and defaults to 0.
        /// </summary>
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// Marked required, but as an int it reads as 0 if absent.
        /// </summary>
        [Description("Specifies which lane to use for the card sale.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// ClerkNumber, ReferenceNumber, ShiftId and TicketNumber are optional text fields; no code
        /// in this class checks them against the lengths given in their Parameters attributes.
        /// </summary>
        [DataMember(Name = "clerkNumber", IsRequired = false)]
        [Description("An optional clerk number for reference.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string ClerkNumber { get; set; }

        [DataMember(Name = "referenceNumber", IsRequired = false)]
        [Description("A user defined reference number.")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string ReferenceNumber { get; set; }

        [DataMember(Name = "shiftId", IsRequired = false)]
        [Description("An optional shift id for reference.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string ShiftId { get; set; }

        [DataMember(Name = "ticketNumber", IsRequired = false)]
        [Description("An optional ticket number.")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string TicketNumber { get; set; }

        /// <summary>
        /// Not created in the constructor, so it stays null unless the body includes a healthcare
        /// section.
        /// </summary>
        [DataMember(Name = "healthcare", IsRequired = false)]
        [Description("The healthcare section that contains all applicable healthcare-qualified amounts. <a href='../help/kb/healthcare.html'>more&raquo;</a>")]
        [Parameters(Max = "", DefaultParam = "")]
        public Healthcare Healthcare { get; set; }
    }

    /// <summary>
    /// Reply to a payment account sale. Its Type string mirrors the DataContract name, and it reads
    /// IsApproved, TransactionId and WebRequest from its base classes when building links.
    /// </summary>
    [DataContract(Name = "paymentAccountSaleResponse")]
    public class PaymentAccountSaleResponse : BaseResponse
    {
        /// <summary>
        /// Hands the web request to the base class, which keeps it as WebRequest; GetApiLinks later
        /// passes it to each ApiLink.Create call.
        /// </summary>
        public PaymentAccountSaleResponse(ServiceStack.Web.IRequest webRequest)
            : base(webRequest)
        {
            Type = "paymentAccountSaleResponse";
        }

        [DataMember(Name = "paymentAccountId")]
        [Description("The payment account ID.")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string PaymentAccountId { get; set; }

        [DataMember(Name = "paymentAccountReferenceNumber")]
        [Description("The payment account reference number.")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string PaymentAccountReferenceNumber { get; set; }

        [DataMember(Name = "avsResponseCode")]
        [Description("The AVS response code.")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string AvsResponseCode { get; set; }

        [DataMember(Name = "approvedAmount")]
        [Description("The amount approved by the processor. This is the actual amount that will be charged or credited.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public decimal ApprovedAmount { get; set; }

        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other.")]
        [Parameters(Max = "20", DefaultParam = "")]
        public string CardLogo { get; set; }

        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee added to the transaction")]
        [Parameters(Max = "10", DefaultParam = "")]
        public decimal ConvenienceFeeAmount { get; set; }

        [DataMember(Name = "subTotalAmount")]
        [Description("The original amount sent for the transaction.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public decimal SubTotalAmount { get; set; }

        [DataMember(Name = "tipAmount")]
        [Description("The tip amount added to the transaction.")]
        [Parameters(Max = "12", DefaultParam = "")]
        public decimal TipAmount { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction")]
        [Parameters(Max = "40", DefaultParam = "")]
        public string TerminalId { get; set; }

        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [Parameters(Max = "12", DefaultParam = "")]
        public decimal TotalAmount { get; set; }

        [DataMember(Name = "referenceNumber")]
        [Description("The reference number.")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Builds the follow-up links offered to the caller after the sale, based on approval state
        /// and transaction ID.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var links = new List<ApiLink>();
            // Both conditions must hold; for example a declined sale, or an approved one whose
            // TransactionId is null or empty, yields an empty list.
            if (IsApproved && !string.IsNullOrEmpty(TransactionId))
            {
                // Return and reversal links carry the transaction ID together with
                // PaymentType.Credit, while the void link carries only the transaction ID.
                links.Add(ApiLink.Create(ApiLink.Return.Link, TransactionId, PaymentType.Credit, WebRequest));
                links.Add(ApiLink.Create(ApiLink.Reversal.Link, TransactionId, PaymentType.Credit, WebRequest));
                links.Add(ApiLink.Create(ApiLink.Void.Link, TransactionId, WebRequest));
            }

            return links;
        }
    }
}
