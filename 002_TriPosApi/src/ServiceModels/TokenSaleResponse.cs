/*
 * Response model for a token sale: carries the token id, card and amount details returned for the
 * sale, and sets its Type discriminator to tokenSaleResponse. It overrides the base response's
 * link hook so that an approved sale with a transaction id advertises follow-up return, reversal
 * and void operations, while other responses advertise none.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "tokenSaleResponse")]
    public class TokenSaleResponse : BaseResponse, IHasProcessorResponse
    {
        // Constructor
        public TokenSaleResponse(IRequest webRequest):base(webRequest)
        {
            // Fixed type name the response reports about itself, matching the data contract name.
            Type = "tokenSaleResponse";
        }
        
        [DataMember(Name = "tokenId")]
        [Description("The token ID.")]
        [Parameters(Max = "100")]
        public string TokenId { get; set; }

        [DataMember(Name = "avsResponseCode")]
        [Description("The AVS response code.")]
        [Parameters(Max = "2")]
        public string AvsResponseCode { get; set; }
        
        /// <summary>
        /// Amounts are non-nullable decimals, so any left unset serialize as 0 rather than being
        /// omitted.
        /// </summary>
        [DataMember(Name = "approvedAmount")]
        [Description("The amount approved by the processor. This is the actual amount that will be charged or credited.")]
        [Parameters(Max = "10")]
        public decimal ApprovedAmount { get; set; }

        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other.")]
        [Parameters(Max = "20")]
        public string CardLogo { get; set; }

        [DataMember(Name = "accountNumber")]
        [Description("The card account number.")]
        [Parameters(Max = "19")]
        public string AccountNumber { get; set; }

        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee added to the transaction")]
        [Parameters(Max = "10")]
        public decimal ConvenienceFeeAmount { get; set; }

        [DataMember(Name = "creditSurchargeAmount")]
        [Description("The credit surcharge added to the transaction")]
        [Parameters(Max = "10")]
        public decimal CreditSurchargeAmount { get; set; }

        [DataMember(Name = "subTotalAmount")]
        [Description("The original amount sent for the transaction.")]
        [Parameters(Max = "10")]
        public decimal SubTotalAmount { get; set; }

        [DataMember(Name = "tipAmount")]
        [Description("The tip amount added to the transaction.")]
        [Parameters(Max = "12")]
        public decimal TipAmount { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction")]
        [Parameters(Max = "40")]
        public string TerminalId { get; set; }

        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [Parameters(Max = "12")]
        public decimal TotalAmount { get; set; }

        [DataMember(Name = "referenceNumber")]
        [Description("The reference number.")]
        [Parameters(Max = "50")]
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Returns an empty list, never null, when the sale was not approved or has no transaction
        /// id, so callers can enumerate the result without a null check.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var apiLinks = new List<ApiLink>();

            if (IsApproved && !string.IsNullOrEmpty(TransactionId))
            {
                // Return and reversal links are tagged with the credit payment type; the void link
                // is built without one, through the overload that takes only the transaction id
                // and the web request.
                apiLinks.Add(ApiLink.Create(ApiLink.Return.Link, TransactionId, PaymentType.Credit, WebRequest));
                apiLinks.Add(ApiLink.Create(ApiLink.Reversal.Link, TransactionId, PaymentType.Credit, WebRequest));
                apiLinks.Add(ApiLink.Create(ApiLink.Void.Link, TransactionId, WebRequest));
            }

            return apiLinks;
        }
    }
}
