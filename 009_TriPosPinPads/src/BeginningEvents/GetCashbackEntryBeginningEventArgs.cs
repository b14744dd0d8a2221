
namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Prompts the cardholder for a cashback amount.
    /// </summary>
    public class GetCashbackEntryBeginningEventArgs : BeginningEventArgs
    {
        /// <summary>
        /// Amount to increment the cash back
        /// </summary>
        public int AmountIncrement { get; set; }

        /// <summary>
        /// Maximum amount of cashback that can be provided.
        /// </summary>
        public decimal MaximumAmount { get; set; }

        /// <summary>
        /// Cashback prompt.
        /// </summary>
        public string CashbackEntryPrompt { get; set; }

        /// <summary>
        /// Extra data for the null pin pad only.
        /// </summary>
        public NullPinPadGetCashbackEntryBeginningEventArgs NullPinPadGetCashbackEntryBeginningEventArgs { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="action"></param>
        public GetCashbackEntryBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }
    }
}
