/*
 * Requests a refund against a stored payment account, with clerk, shift and ticket identifiers.
 */
namespace TriPos.Shared.Models
{
	public class PaymentAccountRefundRequestDto : RequestBaseDto
	{
		public decimal ConvenienceFeeAmount { get; set; }
		public string PaymentAccountId { get; set; }
		public decimal TransactionAmount { get; set; }
		public RequestConfigurationDto Configuration { get; set; }
		public string ClerkNumber { get; set; }
		public string ReferenceNumber { get; set; }
		public string ShiftId { get; set; }
		public string TicketNumber { get; set; }
		/// <summary>
		/// Computed on each read: a 10.00 refund with a 1.50 fee totals 11.50.
		/// </summary>
		public decimal TotalAmount { get { return TransactionAmount + ConvenienceFeeAmount; } }
		public string DCCRequested { get; set; }
	}
}
