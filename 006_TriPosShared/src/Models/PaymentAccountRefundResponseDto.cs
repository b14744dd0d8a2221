/*
 * Returns a payment-account refund's result: account ID and account reference, fee, total, card
 * logo, terminal ID and reference number.
 */
namespace TriPos.Shared.Models
{
	public class PaymentAccountRefundResponseDto : BaseResponseDto
	{
		public decimal ConvenienceFeeAmount { get; set; }
		public string PaymentAccountId { get; set; }
		public string PaymentAccountReferenceNumber { get; set; }
		public string CardLogo { get; set; }
		public string TerminalId { get; set; }
		public decimal TotalAmount { get; set; }
		public string ReferenceNumber { get; set; }
	}
}
