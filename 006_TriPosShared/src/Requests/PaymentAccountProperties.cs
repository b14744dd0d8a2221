/*
 * Carries a payment account's id and reference number as two settable strings.
 */
namespace TriPos.Shared.Requests
{
	using TriPos.Shared.Common;

	public class PaymentAccountProperties : CloneShallowBase<PaymentAccountProperties>
	{
		public string PaymentAccountId { get; set; }

		public string PaymentAccountReferenceNumber { get; set; }
	}
}
