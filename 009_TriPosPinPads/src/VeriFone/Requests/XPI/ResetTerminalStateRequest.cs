/*
 * Produces the fixed ASCII command "72" with no fields and no typed response; nothing is
 * configurable, so Validate always passes.
 */
using System.Text;
using TriPos.PinPads.Common;

namespace TriPos.PinPads.VeriFone.Requests.Xpi
{
    public class ResetTerminalStateRequest : RequestBase
    {
        private const string Command = "72";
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
