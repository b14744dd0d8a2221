/*
 * Defines the POST /v1/refund/{paymentAccountId} request, which refunds money to a stored payment
 * account. ServiceStack binds the path segment to PaymentAccountId and the JSON body to the other
 * DataMembers, and IReturn ties the request to PaymentAccountRefundResponse. The constructor
 * creates an empty Configuration so per-request overrides can be set without a null check.
 * CheckForNullRequiredValues covers the two numeric required fields: value types cannot arrive
 * null, and zero is what an omitted value leaves behind.
 */
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Model;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/refund/{paymentAccountId}", "POST", "paymentAccountRefund"
        , Summary = "Creates a new payment account refund based on the passed in parameters"
        , ExpressMethods = "CreditCardCredit")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    [DataContract(Name = "paymentAccountRefundRequest")]
    public class PaymentAccountRefundRequest : ApiRequest, IReturn<PaymentAccountRefundResponse>, IPaymentAccountRequest
    {
        public PaymentAccountRefundRequest()
        {
            // Configuration starts as an empty object rather than null. Values placed in it
            // override the matching triPOS.config settings for this request only.
            Configuration = new RequestConfiguration();
        }

        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public RequestConfiguration Configuration { get; set; }

        /// <summary>
        /// Per the description, the fee is added to the amount before the cardholder is charged.
        /// For example, 50.00 with a 2.50 fee charges 52.50.
        /// </summary>
        [DataMember(Name = "convenienceFeeAmount")]
        [Parameters(DefaultParam = "0.00", Max = "10")]
        [Description("The convenience fee amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged")]
        public decimal ConvenienceFeeAmount { get; set; }



        /// <summary>
        /// PaymentAccountId is bound from the {paymentAccountId} route segment rather than from the
        /// request body.
        /// </summary>
        [DataMember(Name = "paymentAccountId", IsRequired = true)]
        [ApiMember(ParameterType = "path", IsRequired = true, DataType = "string", Name = "paymentAccountId", Description = "The payment account ID.")]
        [Parameters(DefaultParam = "", Max = "50")]
        public string PaymentAccountId { get; set; }

        [DataMember(Name="transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [Parameters(DefaultParam = "0.00", Max = "10")]
        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// LaneId is an int, so an omitted laneId arrives as 0. That is why
        /// CheckForNullRequiredValues treats 0 as missing.
        /// </summary>
        [Description("Specifies which lane to use for the card sale.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [Parameters(DefaultParam = "", Max = "")]
        public int LaneId { get; set; }

        [DataMember(Name="clerkNumber", IsRequired = false)]
        [Description("An optional clerk number for reference.")]
        [Parameters(DefaultParam = "", Max = "10")]
        public string ClerkNumber { get; set; }

        [DataMember(Name="referenceNumber", IsRequired = false)]
        [Description("A user defined reference number.")]
        [Parameters(DefaultParam = "", Max = "50")]
        public string ReferenceNumber { get; set; }

        [DataMember(Name="shiftId", IsRequired = false)]
        [Description("An optional shift id for reference.")]
        [Parameters(DefaultParam = "", Max = "10")]
        public string ShiftId { get; set; }

        [DataMember(Name="ticketNumber", IsRequired = false)]
        [Description("An optional ticket number.")]
        [Parameters(DefaultParam = "", Max = "50")]
        public string TicketNumber { get; set; }




        /// <summary>
        /// Throws RequestArgumentNullException naming the JSON field of the first missing value.
        /// Lane is checked before amount, so a request missing both reports only laneId. Negative
        /// amounts and any nonzero lane pass.
        /// </summary>
        public void CheckForNullRequiredValues()
        {
            if (LaneId == 0)
            {
                throw new RequestArgumentNullException("laneId");
            }

            // Decimal equality ignores scale, so 0, 0.0 and 0.00 all count as a missing amount
            // here.
            if (TransactionAmount == 0.00M)
            {
                throw new RequestArgumentNullException("transactionAmount");
            }
        }
    }
}
