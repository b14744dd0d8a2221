/*
 * Echoes the deleted payment account's ID along with the terminal ID.
 */
namespace TriPos.Shared.Models
{
	public class DeletePaymentAccountResponseDto : BaseResponseDto
	{
		public string PaymentAccountId { get; set; }
		public string TerminalId { get; set; }
	}
}
