/*
 * Builds the Z8 request that sets up to four idle prompt lines; Validate requires at least one of
 * them to be non-empty.
 */
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.CXPI;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.CXPI
{
    public class SetIdlePromptRequest : RequestHasResponseBase<SetIdlePromptResponse>
    {
        public string IdlePrompt1 { get; set; }

        public string IdlePrompt2 { get; set; }

        public string IdlePrompt3 { get; set; }

        public string IdlePrompt4 { get; set; }

        private const string Command = "Z8";

        public override byte[] CreateRequest()
        {
            StringBuilder request = new StringBuilder();
            request.Append(Command);
            // Null or empty lines among the first three are dropped entirely rather than sent as
            // empty fields, and the fourth never gets a trailing FS. Example: "WELCOME", null,
            // "SWIPE", "CARD" gives "Z8WELCOME<FS>SWIPE<FS>CARD".
            request.Append(string.IsNullOrEmpty(IdlePrompt1) ? string.Empty : IdlePrompt1 + PinPadTransport.StringFs);
            request.Append(string.IsNullOrEmpty(IdlePrompt2) ? string.Empty : IdlePrompt2 + PinPadTransport.StringFs);
            request.Append(string.IsNullOrEmpty(IdlePrompt3) ? string.Empty : IdlePrompt3 + PinPadTransport.StringFs);
            request.Append(IdlePrompt4 ?? string.Empty);
            return request.ToASCIIBytes();
        }

        public override bool Validate()
        {
            return !string.IsNullOrEmpty(IdlePrompt1) || !string.IsNullOrEmpty(IdlePrompt2) || !string.IsNullOrEmpty(IdlePrompt3) || !string.IsNullOrEmpty(IdlePrompt4);
        }

        public override SetIdlePromptResponse CreateTypeResponse()
        {
            return new SetIdlePromptResponse();
        }
    }
}
