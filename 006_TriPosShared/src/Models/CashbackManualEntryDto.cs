/*
 * Holds the increment and ceiling for manually entered cashback amounts.
 */
namespace TriPos.Shared.Models
{
	public class CashbackManualEntryDto
	{
		public int AmountIncrement { get; set; }
		public int MaximumAmount { get; set; }
	}
}
