/*
 * Holds the decimal cashback amount entered for a null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class NullPinPadGetCashbackEntryBeginningEventArgs
    {
        public decimal EnteredAmount { get; set; }
    }
}
