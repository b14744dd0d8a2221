/*
 * Holds integer limits for entering a cashback amount by hand.
 */
namespace TriPos.Shared.Models
{
    public class CashbackManualEntryDto
    {
        public int AmountIncrement { get; set; }
        public int MaximumAmount { get; set; }
    }
}
