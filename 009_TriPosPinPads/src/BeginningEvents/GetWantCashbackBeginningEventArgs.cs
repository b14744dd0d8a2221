/*
 * Carries a want-cashback prompt's action and a nested object holding the null pin pad's yes-or-no
 * answer.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class GetWantCashbackBeginningEventArgs : BeginningEventArgs
    {
        public GetWantCashbackBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
        }

        public NullPinPadGetWantCashbackBeginningEventArgs NullPinPadGetWantCashbackBeginningEventArgs { get; set; }
    }
}
