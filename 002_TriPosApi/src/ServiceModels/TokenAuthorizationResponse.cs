/*
 * Defines the result returned for a token authorization. It carries the approved and component
 * amounts, the masked card data, and the terminal and reference identifiers. The base response
 * receives the web request, and the constructor sets a type tag. The GetApiLinks override offers
 * follow-up actions only for an approved transaction that has an id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "tokenAuthorizationResponse")]
    public class TokenAuthorizationResponse : BaseResponse, IHasProcessorResponse
    {
        /// <summary>
        /// The incoming web request is passed to the base class, which exposes it as WebRequest for
        /// building links later. Type is set to the contract name so clients can tell response
        /// kinds apart.
        /// </summary>
        public TokenAuthorizationResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "tokenAuthorizationResponse";
        }

        [DataMember(Name = "tokenId")]
        [Description("The token ID.")]
        [Parameters(Max = "100", DefaultParam = "")]
        public string TokenId { get; set; }

        [DataMember(Name = "avsResponseCode")]
        [Description("The AVS response code.")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string AvsResponseCode { get; set; }

        [DataMember(Name = "approvedAmount")]
        [Description("The amount approved by the processor. This is the actual amount that will be charged or credited.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public decimal ApprovedAmount { get; set; }

        /// <summary>
        /// CardLogo is a string here, while the request takes a CardBrand enum. Values are copied
        /// in as text and are not limited to the listed brands by this class.
        /// </summary>
        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other.")]
        [Parameters(Max = "20", DefaultParam = "")]
        public string CardLogo { get; set; }

        [DataMember(Name = "accountNumber")]
        [Description("The card account number.")]
        [Parameters(Max = "19", DefaultParam = "")]
        public string AccountNumber { get; set; }

        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee added to the transaction")]
        [Parameters(Max = "10", DefaultParam = "")]
        public decimal ConvenienceFeeAmount { get; set; }

        [DataMember(Name = "creditSurchargeAmount")]
        [Description("The credit surcharge added to the transaction")]
        [Parameters(Max = "10", DefaultParam = "")]
        public decimal CreditSurchargeAmount { get; set; }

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
        /// GetApiLinks builds the follow-up links from the base class's IsApproved and
        /// TransactionId. When the transaction is approved and TransactionId is, say, "123", it
        /// returns three links: return, reversal and void. Return and reversal are tagged
        /// PaymentType.Credit, while void takes no payment type. A declined result, or one with a
        /// null or empty TransactionId, gets an empty list rather than null, so callers can
        /// enumerate the result without a null check.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var apiLinks = new List<ApiLink>();

            if (this.IsApproved && !string.IsNullOrEmpty(this.TransactionId))
            {
                apiLinks.Add(ApiLink.Create(ApiLink.Return.Link, this.TransactionId, PaymentType.Credit, this.WebRequest));
                apiLinks.Add(ApiLink.Create(ApiLink.Reversal.Link, this.TransactionId, PaymentType.Credit, this.WebRequest));
                apiLinks.Add(ApiLink.Create(ApiLink.Void.Link, this.TransactionId, this.WebRequest));
            }

            return apiLinks;
        }
    }
}
