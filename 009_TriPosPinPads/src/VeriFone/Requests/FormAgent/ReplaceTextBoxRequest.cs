/*
 * Builds the XRTT command that replaces a text box's content. It sends the control id and the new
 * text, each after a field separator, and is answered by a ReplaceTextBoxResponse.
 */
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class ReplaceTextBoxRequest : RequestHasResponseBase<ReplaceTextBoxResponse>
    {
        private const string Command = "XRTT";

        public int? ControlId { get; set; }

        public string Text { get; set; }

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            builder.Append(Command);
            builder.Append(PinPadTransport.StringFs);
            // A null ControlId would leave this field empty, so Validate rejects it. Validate also
            // rejects text that is empty or only whitespace, so this request cannot set blank
            // text.
            builder.Append(ControlId);
            builder.Append(PinPadTransport.StringFs);
            builder.Append(Text);

            return builder.ToASCIIBytes();
        }

        public override ReplaceTextBoxResponse CreateTypeResponse()
        {
            return new ReplaceTextBoxResponse();
        }

        public override bool Validate()
        {
            return ControlId != null && !string.IsNullOrWhiteSpace(Text);
        }
    }
}
