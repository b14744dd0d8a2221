/*
 * Holds the index of the tip amount chosen on a null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class NullPinPadGetTipSelectionBeginningEventArgs
    {
        public int SelectedAmountIndex { get; set; }
    }
}
