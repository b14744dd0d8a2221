/*
 * Adds transaction type and market code to the BIN query data for card type checks.
 */
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public interface ICheckCardTypeDto : IBinQueryDto
	{
		TransactionType TransactionType { get; set; }

		MarketCodeDto MarketCode { get; set; }
	}
}
