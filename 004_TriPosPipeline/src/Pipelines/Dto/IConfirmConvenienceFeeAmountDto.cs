/*
 * Adds the convenience fee amount to the base amount confirmation data.
 */
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public interface IConfirmConvenienceFeeAmountDto : IConfirmAmountDto, IRequestId
	{
		decimal ConvenienceFeeAmount { get; set; }
	}
}
