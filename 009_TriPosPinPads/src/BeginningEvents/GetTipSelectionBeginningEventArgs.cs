/*
 * Carries a tip selection prompt: fixed decimal Amounts, integer Percentages, labels for the none
 * and other buttons, and a nested null-pin-pad selected index.
 */
using TriPos.Shared.Common;

namespace TriPos.PinPads.BeginningEvents
{
    public class GetTipSelectionBeginningEventArgs : BeginningEventArgs
    {
        public GetTipSelectionBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
            // CurrencyCode is declared outside this class; it starts as US dollars, and an object
            // initializer can still overwrite it.
            CurrencyCode = CurrencyCodeDto.Usd;
        }

        public decimal[] Amounts { get; set; }

        public int[] Percentages { get; set; }

        public string NoneButtonText { get; set; }

        public string OtherButtonText { get; set; }

        public int MaximumNumberOfAmounts { get; private set; }

        public NullPinPadGetTipSelectionBeginningEventArgs NullPinPadGetTipSelectionBeginningEventArgs { get; set; }
    }
}
