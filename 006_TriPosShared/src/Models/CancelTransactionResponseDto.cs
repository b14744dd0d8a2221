/*
 * Reports a cancel result; the device-reset flag starts true unless a caller clears it.
 */
namespace TriPos.Shared.Models
{
	public class CancelTransactionResponseDto
	{
		public CancelTransactionResponseDto()
		{
			ResetRequestedOnDevice = true;
		}

		public bool ResetRequestedOnDevice { get; set; }
	}
}
