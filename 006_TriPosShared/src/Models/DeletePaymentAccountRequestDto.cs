/*
 * Names the stored payment account that a delete request targets.
 */
namespace TriPos.Shared.Models
{
	public class DeletePaymentAccountRequestDto : RequestBaseDto
	{
		public string PaymentAccountId { get; set; }
	}
}
