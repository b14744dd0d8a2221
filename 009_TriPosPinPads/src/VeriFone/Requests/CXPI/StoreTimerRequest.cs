/*
 * Builds the S07 request string from three fixed timer values of 70 separated by FS:
 * "S0770<FS>70<FS>70".
 */
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.VeriFone.Requests.CXPI
{
    public class StoreTimerRequest
    {
        private const string Command = "S07";

        public string CreateRequestString()
        {
           return Command + UserInputPINPadTimeout.ToString() + PinPadTransport.StringFs + PromptTimer.ToString() + PinPadTransport.StringFs + PINEntryTimer.ToString();
        }

        private const int UserInputPINPadTimeout = 70;

        private const int PromptTimer = 70;

        private const int PINEntryTimer = 70;

        private const int BalanceDisplayTimer = 70;
    }
}
