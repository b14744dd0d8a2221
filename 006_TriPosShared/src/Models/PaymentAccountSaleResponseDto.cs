/*
 * Returns a payment-account sale's result: the approved, subtotal, tip, fee and total amounts as
 * separate fields, the AVS response code, card logo and mask, terminal ID and reference numbers.
 */
namespace TriPos.Shared.Models
{
	public class PaymentAccountSaleResponseDto : BaseResponseDto
	{
		public string PaymentAccountId { get; set; }
		public string PaymentAccountReferenceNumber { get; set; }
		public string AvsResponseCode { get; set; }
		public decimal ApprovedAmount { get; set; }
		public string CardLogo { get; set; }
		public decimal ConvenienceFeeAmount { get; set; }
		public decimal SubTotalAmount { get; set; }
		public decimal TipAmount { get; set; }
		public string TerminalId { get; set; }
		public decimal TotalAmount { get; set; }
		public string ReferenceNumber { get; set; }
		public string CcMask { get; set; }
	}
}
