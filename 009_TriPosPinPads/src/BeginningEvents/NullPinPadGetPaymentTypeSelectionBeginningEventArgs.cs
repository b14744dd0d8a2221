/*
 * Holds the index of the payment type chosen on a null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class NullPinPadGetPaymentTypeSelectionBeginningEventArgs
    {
        public int SelectedPaymentTypeIndex { get; set; }
    }
}
