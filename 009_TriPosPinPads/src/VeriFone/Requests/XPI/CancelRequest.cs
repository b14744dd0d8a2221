/*
 * Builds the text of an S00 command from two flags fixed at construction: the command code, then
 * one digit for showing the idle screen, then one for allowing fallback swipe, each '1' when true
 * and '0' when false.
 */
namespace TriPos.PinPads.VeriFone.Requests.XPI
{
    public class CancelRequest
    {
        public const string Command = "S00";
        private const string DoNotShowIdleScreen = "0";
        private const string ShowIdleScreen = "1";
        private const string DoNotAllowFallbackSwipe = "0";
        private const string AllowFallbackSwipe = "1";
        
        private readonly bool showIdleScreen;
        private readonly bool allowFallbackSwipe;

        public CancelRequest(bool showIdleScreen, bool allowFallbackSwipe)
        {
            this.showIdleScreen = showIdleScreen;
            this.allowFallbackSwipe = allowFallbackSwipe;
        }

        public string CreateRequestString()
        {
            // The order is fixed, idle-screen digit first; showIdleScreen true with
            // allowFallbackSwipe false gives "S0010".
            return Command + DetermineShowIdleScreen() + DetermineAllowFallbackSwipe();
        }

        private string DetermineAllowFallbackSwipe()
        {
            return !allowFallbackSwipe ? DoNotAllowFallbackSwipe : AllowFallbackSwipe;
        }

        private string DetermineShowIdleScreen()
        {
            return !showIdleScreen ? DoNotShowIdleScreen : ShowIdleScreen;
        }
    }
}
