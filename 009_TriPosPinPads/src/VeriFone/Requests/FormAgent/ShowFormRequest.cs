/*
 * Builds the XSFM request: the command, FS, then the presentation mode as its number. Validate
 * always passes.
 */
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class ShowFormRequest : RequestHasResponseBase<ShowFormResponse>
    {
        public PresentationMode PresentationMode { get; set; } = PresentationMode.Normal;

        private const string Command = "XSFM";

        public override byte[] CreateRequest()
        {
            var request = new StringBuilder();
            request.Append(Command);
            request.Append(PinPadTransport.StringFs);
            // The cast sends the number rather than the name, so Modal gives "XSFM<FS>1".
            request.Append(((int)this.PresentationMode).ToString());
            return request.ToASCIIBytes();
        }

        public override ShowFormResponse CreateTypeResponse()
        {
            return new ShowFormResponse();
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
