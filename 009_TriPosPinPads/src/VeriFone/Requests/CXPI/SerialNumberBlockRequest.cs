/*
 * Builds the fixed S95 request string: the command, a field separator, then option "10".
 */
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.VeriFone.Requests.CXPI
{
    public class SerialNumberBlockRequest
    {
        public const string Command = "S95";

        private const string GetAllInfo = "10";

        public string CreateRequestString()
        {
            return Command + PinPadTransport.StringFs + GetAllInfo;
        }
    }
}
