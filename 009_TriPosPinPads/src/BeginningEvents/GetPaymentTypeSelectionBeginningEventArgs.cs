/*
 * Carries the payment types to offer in an OrderedDictionary, which keeps insertion order and can
 * be read by index, beside a nested null-pin-pad selection index.
 */
using System.Collections.Specialized;

namespace TriPos.PinPads.BeginningEvents
{
    public class GetPaymentTypeSelectionBeginningEventArgs : BeginningEventArgs
    {
        public GetPaymentTypeSelectionBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
        }

        public OrderedDictionary PaymentTypes { get; set; }

        public NullPinPadGetPaymentTypeSelectionBeginningEventArgs NullPinPadGetPaymentTypeSelectionBeginningEventArgs { get; set; }
    }
}
