/*
 * Carries a tip entry prompt's action and a nested object holding the decimal tip amount for the
 * null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class GetTipEntryBeginningEventArgs : BeginningEventArgs
    {
        public GetTipEntryBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
        }

        public NullPinPadGetTipEntryBeginningEventArgs NullPinPadGetTipEntryBeginningEventArgs { get; set; }
    }
}
