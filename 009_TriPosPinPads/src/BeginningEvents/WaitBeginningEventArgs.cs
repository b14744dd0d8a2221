
/*
 * Wait-action event arguments carrying only inherited fields and USA/English/USD defaults.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class WaitBeginningEventArgs : BeginningEventArgs
    {
        public WaitBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }
    }
}
