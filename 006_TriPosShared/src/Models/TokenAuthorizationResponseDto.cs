/*
 * Result of a token authorization: the approved amount, its parts (subtotal, fee, surcharge and
 * tip), masked card details and the token.
 */
using TriPos.Shared.Common;
 
namespace TriPos.Shared.Models
{
    public class TokenAuthorizationResponseDto : BaseResponseDto
    {
        public string AvsResponseCode { get; set; }
        /// <summary>
        /// approved Dollar Amount
        /// </summary>
        public decimal ApprovedAmount { get; set; }
        public string CardLogo { get; set; }
        public string AccountNumber { get; set; }
        public string TokenId { get; set; }

        public decimal ConvenienceFeeAmount { get; set; }
        public decimal CreditSurchargeAmount { get; set; }
        public decimal SubTotalAmount { get; set; }

        public decimal TipAmount { get; set; }

        public string TerminalId { get; set; }

        /// <summary>
        /// Stored exactly as set. Unlike TotalAmount on the request, it is not worked out from the
        /// other amounts.
        /// </summary>
        public decimal TotalAmount { get; set; }

        public string ReferenceNumber { get; set; }

        public string CcMask { get; set; }
    }
}
