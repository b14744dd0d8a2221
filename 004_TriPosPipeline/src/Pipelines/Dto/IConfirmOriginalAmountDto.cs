/*
 * Adds the original amount and a flag requesting its confirmation to the confirmation data.
 */
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public interface IConfirmOriginalAmountDto : IConfirmAmountDto, IRequestId
	{
		decimal OriginalAmount { get; set; }

		bool ConfirmOriginalAmount { get; set; }
	}
}
