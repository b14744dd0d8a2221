/*
 * Holds whether the total is confirmed on a null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class NullPinPadGetTotalConfirmationBeginningEventArgs
    {
        public bool ConfirmAmount { get; set; }
    }
}
