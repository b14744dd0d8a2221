/*
 * Sends the bare XRSTAPP command as ASCII with no fields and no typed response. Validation always
 * passes.
 */
using System.Text;

using TriPos.PinPads.Common;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class RestartApplicationRequest : RequestBase
    {
        private const string Command = "XRSTAPP";

        public override byte[] CreateRequest()
        {
            return Encoding.ASCII.GetBytes(Command);
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
