/*
 * Adds the credit surcharge amount to the base amount confirmation data.
 */
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public interface IConfirmCreditSurchargeAmountDto : IConfirmAmountDto, IRequestId
	{
		decimal CreditSurchargeAmount { get; set; }
	}
}
