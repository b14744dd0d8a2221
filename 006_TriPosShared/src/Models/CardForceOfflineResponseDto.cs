/*
 * Returns the outcome of a force-offline card request. It echoes the request's card, clerk, shift,
 * ticket and amount fields, and adds whether a host failure occurred and the transaction amount
 * alongside the total.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
	public class CardForceOfflineResponseDto : BaseResponseDto
	{
		public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
		public string ClerkNumber { get; set; }
		public TransactionIdRequestConfigurationDto Configuration { get; set; }
		public bool EncounteredHostFailure { get; set; }
		public string ExpirationMonth { get; set; }
		public string ExpirationYear { get; set; }
		public PaymentType PaymentType { get; set; }
		public string ReferenceNumber { get; set; }
		public string ShiftId { get; set; }
		public string TicketNumber { get; set; }
		public decimal TotalAmount { get; set; }
		public decimal TransactionAmount { get; set; }
		public string TruncatedCardNumber { get; set; }
	}
}
