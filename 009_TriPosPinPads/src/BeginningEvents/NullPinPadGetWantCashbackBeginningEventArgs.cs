/*
 * Holds whether cashback is wanted on a null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class NullPinPadGetWantCashbackBeginningEventArgs
    {
        public bool WantCashback { get; set; }
    }
}
