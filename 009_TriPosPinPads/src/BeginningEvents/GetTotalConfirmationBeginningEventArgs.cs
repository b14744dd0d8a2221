/*
 * Carries the decimal total to confirm, the pin pad Model string, and a nested object holding the
 * null pin pad's confirm answer.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class GetTotalConfirmationBeginningEventArgs : BeginningEventArgs
    {
        public GetTotalConfirmationBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
        }

        public decimal TotalAmount { get; set; }

        public NullPinPadGetTotalConfirmationBeginningEventArgs NullPinPadGetTotalConfirmationBeginningEventArgs { get; set; }

        public string Model { get; set; }
    } 
}
