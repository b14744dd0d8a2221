/*
 * Request for DELETE /v1/paymentAccount/{paymentAccountId}, which marks a stored payment account
 * for deletion. The path segment fills PaymentAccountId. Every other field is optional and carries
 * reference data alongside the delete, and the attributes record each field's allowed length for
 * the API documentation. Outcomes are signalled by HTTP status, as the response attributes
 * declare: 404 for an unknown account, and 401 when credentials are missing from both the headers
 * and the config.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Net;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute(
         "/v1/paymentAccount/{paymentAccountId}",
         "DELETE",
         "paymentAccountCredit",
         Summary = "Marks the given payment account for deletion",
         Notes = "This endpoint deletes a payment account created with POST /api/v1/paymentAccount. This endpoint returns an HTTP status code of 200 if the payment account was successfully deleted. Other HTTP status code responses indicate failure. If the payment account is not found, an HTTP status code 404 is returned. After a successful delete, this endpoint will continue to return HTTP status code 200 until the Express processing platform purges the payment account from the system. Payment account purge typically happens within 48 hours. After 48 hours, this endpoint will return a 404 Not Found HTTP status code for the deleted payment account.")]
    [DataContract(Name = "deletePaymentAccountRequest")]
    [ApiResponse(HttpStatusCode.NotFound, "The payment account ID could not be found. No action taken, tripos returns an HTTP status code of 404.")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class DeletePaymentAccountRequest : ApiRequest, IReturn<DeletePaymentAccountResponse>
    {
        /// <summary>
        /// Required and bound from the URL path; the Parameters attribute caps it at 50 characters.
        /// </summary>
        [DataMember(Name = "paymentAccountId", IsRequired = true)]
        [Description("The payment account ID to update.")]
        [Parameters(Max = "50", DefaultParam = "")]
        [ApiMember(Name = "paymentAccountId", ParameterType = "path", IsRequired = true, DataType = "string", Description = "The payment account ID to update.")]
        public string PaymentAccountId { get; set; }

        /// <summary>
        /// Nullable, so an omitted value stays null and can be told apart from any chosen member,
        /// which leaves room for the default described here to be applied.
        /// </summary>
        [DataMember(Name = "cardHolderPresentCode", IsRequired = false)]
        [Description("Defines whether the cardholder is present at the transaction. This value is optional, but recommended to be set. If this value is not set in the request, it will be automatically set based on the market code.")]
        [ApiAllowableValues("CardHolderPresentCode", typeof(CardHolderPresentCode))]
        [Parameters(Max = "32", DefaultParam = "")]
        public CardHolderPresentCode? CardHolderPresentCode { get; set; }

        [DataMember(Name = "clerkNumber", IsRequired = false)]
        [Description("An optional clerk number for reference.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string ClerkNumber { get; set; }

        /// <summary>
        /// A plain int, so a request that names no lane reads as 0 rather than null.
        /// </summary>
        [DataMember(Name = "laneId", IsRequired = false)]
        [Description("Specifies which lane to use.")]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// The reference, shift and ticket fields are free text with length limits of 50, 10 and 50
        /// characters.
        /// </summary>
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
    }
}
