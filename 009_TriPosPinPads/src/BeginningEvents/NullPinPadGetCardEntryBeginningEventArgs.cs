/*
 * Holds the card input type used for a null pin pad card entry.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class NullPinPadGetCardEntryBeginningEventArgs
    {
        public NullPinPadCardInputType NullPinPadCardInputType { get; set; }
    }
}
