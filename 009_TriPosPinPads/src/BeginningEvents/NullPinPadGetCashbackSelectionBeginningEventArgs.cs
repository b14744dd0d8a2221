/*
 * Holds the index of the cashback amount chosen on a null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class NullPinPadGetCashbackSelectionBeginningEventArgs
    {
        public int SelectedAmountIndex { get; set; }
    }
}
