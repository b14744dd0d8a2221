/*
 * Carries the signature format for a signature prompt and a GotoIdle flag that stays true unless
 * the caller sets it to false.
 */
using TriPos.Shared.Common;

namespace TriPos.PinPads.BeginningEvents
{
    public class GetSignatureEntryBeginningEventArgs : BeginningEventArgs
    {
        public GetSignatureEntryBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
        }
        public SignatureFormat Format { get; set; }
        public bool GotoIdle { get; set; } = true;
    }
}
