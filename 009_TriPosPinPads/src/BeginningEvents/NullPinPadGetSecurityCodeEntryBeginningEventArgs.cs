/*
 * Holds a null pin pad's entered security code string and, separately, a reason code for when no
 * code is present.
 */
using TriPos.Shared.Common;

namespace TriPos.PinPads.BeginningEvents
{
    public class NullPinPadGetSecurityCodeEntryBeginningEventArgs
    {
        public string EnteredSecurityCode { get; set; }

        public SecurityCodeNotPresentReason NotPresentReason { get; set; }
    }
}
