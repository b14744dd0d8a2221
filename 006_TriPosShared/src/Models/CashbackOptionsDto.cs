/*
 * Pairs preset cashback selection amounts, held as one string, with manual-entry limits.
 */
namespace TriPos.Shared.Models
{
	public class CashbackOptionsDto
	{
		public string SelectionAmounts { get; set; }
		public CashbackManualEntryDto ManualEntry { get; set; }
	}
}
