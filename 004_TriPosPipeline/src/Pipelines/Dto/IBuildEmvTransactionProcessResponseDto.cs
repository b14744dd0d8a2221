/*
 * Extends the response-building data with EMV values: whether PIN entry was bypassed and the
 * fallback type.
 */
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public interface IBuildEmvTransactionProcessResponseDto : IBuildTransactionProcessResponseDto, IRequestId
	{
		bool PinBypassed { get; set; }

		EmvFallbackType EmvFallback { get; set; }
	}
}
