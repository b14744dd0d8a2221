/*
 * Adds the original amount and a read-only total to the confirmation data.
 */
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public interface IConfirmTotalAmountDto : IConfirmAmountDto, IRequestId
	{
		decimal OriginalAmount { get; set; }
		decimal TotalAmount { get; }
	}
}
