/*
 * Requests a sale charged to a stored payment account, optionally with an address and healthcare
 * amounts.
 */
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
	public class PaymentAccountSaleRequestDto : RequestBaseDto
	{
		public string PaymentAccountId { get; set; }
		public AddressDto Address { get; set; }
		public decimal ConvenienceFeeAmount { get; set; }
		public decimal TipAmount { get; set; }
		public decimal TransactionAmount { get; set; }
		public RequestConfigurationDto Configuration { get; set; }
		public string ClerkNumber { get; set; }
		public string ReferenceNumber { get; set; }
		public string ShiftId { get; set; }
		public string TicketNumber { get; set; }
		public HealthcareDto Healthcare { get; set; }
		/// <summary>
		/// Derived on each read and not settable: 20.00 with a 1.00 fee and a 3.00 tip totals
		/// 24.00. Changing any part changes the total.
		/// </summary>
		public decimal TotalAmount { get { return TransactionAmount + ConvenienceFeeAmount + TipAmount; } }
		public string DCCRequested { get; set; }
	}
}
