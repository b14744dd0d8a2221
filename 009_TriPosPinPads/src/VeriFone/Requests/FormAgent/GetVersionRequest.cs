/*
 * Sends the bare XVER command as ASCII with no fields and supplies a GetVersionResponse to parse
 * the reply. Validation always passes.
 */
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.VeriFone.Responses.FormAgent;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent 
{
    public class GetVersionRequest : RequestHasResponseBase<GetVersionResponse>
    {
        private const string Command = "XVER";

        public override byte[] CreateRequest()
        {
            return Encoding.ASCII.GetBytes(Command);
        }

        public override GetVersionResponse CreateTypeResponse()
        {
            return new GetVersionResponse();
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
