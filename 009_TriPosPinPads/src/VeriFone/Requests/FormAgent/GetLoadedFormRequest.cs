/*
 * Sends the bare XGLF command with no fields and supplies a GetLoadedFormResponse to parse the
 * reply. Validation always passes.
 */
using TriPos.PinPads.Common;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.Shared.Extensions;
using System.Text;
namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class GetLoadedFormRequest : RequestHasResponseBase<GetLoadedFormResponse>
    {
        private const string Command = "XGLF";

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            builder.Append(Command);
            return builder.ToASCIIBytes();
        }

        public override GetLoadedFormResponse CreateTypeResponse()
        {
            return new GetLoadedFormResponse();
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
