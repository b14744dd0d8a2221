/*
 * Returns the new total with the card's account number, logo, terminal, reference and token
 * details.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
	public class IncrementalAuthorizationResponseDto : BaseResponseDto
	{
		public decimal TotalAmount { get; set; }
		public string AccountNumber { get; set; }
		public string CardLogo { get; set; }
		public string TerminalId { get; set; }
		public string ReferenceNumber { get; set; }
		public string TokenId { get; set; }
		public string TokenProvider { get; set; }
	}
}
