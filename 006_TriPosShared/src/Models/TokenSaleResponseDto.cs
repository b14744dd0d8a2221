/*
 * Result of a token sale: the approved, subtotal, tip, fee, surcharge and total amounts, plus
 * card, token, reference and terminal identifiers added to BaseResponseDto. No code here derives
 * TotalAmount from the other amounts.
 */
namespace TriPos.Shared.Models
{
    public class TokenSaleResponseDto: BaseResponseDto
    {
        public string AvsResponseCode { get; set; }
        public decimal ApprovedAmount { get; set; }
        public string CardLogo { get; set; }
        public string AccountNumber { get; set; }
        public string TokenId { get; set; }
        public decimal ConvenienceFeeAmount { get; set; }
        public decimal CreditSurchargeAmount { get; set; }
        public decimal SubTotalAmount { get; set; }
        public decimal TipAmount { get; set; }
        public string TerminalId { get; set; }
        public decimal TotalAmount { get; set; }
        public string ReferenceNumber { get; set; }
        public string CcMask { get; set; }
    }
}
