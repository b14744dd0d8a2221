/*
 * Defines the result of a token refund. It holds the amounts, the card logo, and the terminal and
 * reference identifiers. Its GetApiLinks override offers a single follow-up link.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "tokenRefundResponse")]
    public class TokenRefundResponse : BaseResponse, IHasProcessorResponse
    {
        public TokenRefundResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "tokenRefundResponse";
        }

        [DataMember(Name = "tokenId")]
        [Description("The token ID.")]
        [Parameters(Max = "100", DefaultParam = "")]
        public string TokenId { get; set; }

        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee added to the transaction")]
        [Parameters(Max = "10", DefaultParam = "")]
        public decimal ConvenienceFeeAmount { get; set; }
        
        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other.")]
        [Parameters(Max = "20", DefaultParam = "")]
        public string CardLogo { get; set; }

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
        /// An approved refund that has a non-empty TransactionId gets only a void link. Return and
        /// reversal are not offered here, unlike on the authorization response. In every other case
        /// the list is empty, never null.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var apiLinks = new List<ApiLink>();

            if (this.IsApproved && !string.IsNullOrEmpty(this.TransactionId))
            {
                apiLinks.Add(ApiLink.Create(ApiLink.Void.Link, this.TransactionId, this.WebRequest));
            }

            return apiLinks;
        }
    }
}
