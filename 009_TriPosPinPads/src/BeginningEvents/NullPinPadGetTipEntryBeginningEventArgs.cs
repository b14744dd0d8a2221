/*
 * Holds the decimal tip amount entered for a null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class NullPinPadGetTipEntryBeginningEventArgs
    {
        public decimal EnteredAmount { get; set; }
    }
}
