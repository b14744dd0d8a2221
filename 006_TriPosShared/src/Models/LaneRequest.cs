/*
 * Adds the cardholder-present code and the clerk, reference, shift and ticket identifiers for a
 * lane to the base request.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
	public class LaneRequest : RequestBaseDto
	{
		public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
		public string ClerkNumber { get; set; }
		public string ReferenceNumber { get; set; }
		public string ShiftId { get; set; }
		public string TicketNumber { get; set; }
	}
}
