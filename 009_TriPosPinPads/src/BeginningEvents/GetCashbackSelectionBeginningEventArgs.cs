/*
 * Carries the inputs for a cashback selection prompt: whole-number Amounts to offer, whether an
 * other button appears and its label, and a nested object for the null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class GetCashbackSelectionBeginningEventArgs : GetCashbackEntryBeginningEventArgs
    {
        public GetCashbackSelectionBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
        }

        public int[] Amounts { get; set; }

        public bool DisplayOtherButton { get; set; }

        public string OtherButtonText { get; set; }

        public NullPinPadGetCashbackSelectionBeginningEventArgs NullPinPadGetCashbackSelectionBeginningEventArgs { get; set; }
    }
}
