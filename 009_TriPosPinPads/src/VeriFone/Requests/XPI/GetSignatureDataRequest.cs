/*
 * Builds an S00 request string, optionally followed by a separator and disclaimer text; nothing is
 * required, so Validate always passes.
 */
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.Xpi
{
    public class GetSignatureDataRequest : RequestBase
    {
        private const string Command = "S00";
        public string DisclaimerText { get; set; }

        public override byte[] CreateRequest()
        {
            var sb = new StringBuilder();
            sb.Append(Command);

            // With null or empty DisclaimerText the request is just the three-character command,
            // with no trailing separator.
            if (!string.IsNullOrEmpty(DisclaimerText))
            {
                sb.Append(PinPadTransport.StringFs);
                sb.Append(DisclaimerText);
            }

            return sb.ToASCIIBytes();
        }

        public override bool Validate() { return true; }
    }
}
