/*
 * Response for a payment account refund, built on BaseResponse, which supplies the IsApproved and
 * TransactionId values used here. It adds refund amounts, the card logo, terminal and account
 * identifiers, and reference numbers. It overrides GetApiLinks to offer a follow-up void action
 * when one applies.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "paymentAccountRefundResponse")]
    public class PaymentAccountRefundResponse : BaseResponse
    {
        public PaymentAccountRefundResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "paymentAccountRefundResponse";
        }

        /// <summary>
        /// ConvenienceFeeAmount echoes the fee that the request asked to add to the charged amount.
        /// </summary>
        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee added to the transaction")]
        [Parameters(DefaultParam = "", Max = "10")]
        public decimal ConvenienceFeeAmount { get; set; }

        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other.")]
        [Parameters(DefaultParam = "", Max = "20")]
        public string CardLogo { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction")]
        [Parameters(DefaultParam = "", Max = "40")]
        public string TerminalId { get; set; }

        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [Parameters(DefaultParam = "", Max = "12")]
        public decimal TotalAmount { get; set; }

        [DataMember(Name = "paymentAccountId")]
        [Description("The payment account ID.")]
        [Parameters(DefaultParam = "", Max = "50")]
        public string PaymentAccountId { get; set; }


        /// <summary>
        /// PaymentAccountReferenceNumber belongs to the stored account. The ReferenceNumber below
        /// belongs to this transaction.
        /// </summary>
        [DataMember(Name = "paymentAccountReferenceNumber")]
        [Description("The payment account reference number.")]
        [Parameters(DefaultParam = "", Max = "50")]
        public string PaymentAccountReferenceNumber { get; set; }

        

        [DataMember(Name = "referenceNumber")]
        [Description("The reference number.")]
        [Parameters(DefaultParam = "", Max = "50")]
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Offers a void link only for an approved refund that carries a transaction ID. Otherwise
        /// it returns an empty list, never null. For example, IsApproved true with an empty
        /// TransactionId yields no links.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var apiLinks = new List<ApiLink>();

            if (IsApproved && !string.IsNullOrEmpty(TransactionId))
            {
                // ApiLink.Create builds the link from the void link template, the transaction ID
                // and the current web request.
                apiLinks.Add(ApiLink.Create(ApiLink.Void.Link, TransactionId, WebRequest));
            }

            return apiLinks;
        }
    }
}
