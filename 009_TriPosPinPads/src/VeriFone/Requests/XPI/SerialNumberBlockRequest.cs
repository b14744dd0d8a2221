/*
 * Sends the bare ASCII command "S95" with no fields and supplies an empty
 * SerialNumberBlockResponse to receive the reply; Validate always passes.
 */
using TriPos.PinPads.Common;
using TriPos.PinPads.VeriFone.Responses.Xpi;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.Xpi
{
    public class SerialNumberBlockRequest : RequestHasResponseBase<SerialNumberBlockResponse>
    {
        public const string Command = "S95";

        public override byte[] CreateRequest()
        {
            return Command.GetAsciiBytes();
        }

        public override bool Validate()
        {
            return true;
        }

        public override SerialNumberBlockResponse CreateTypeResponse()
        {
            return new SerialNumberBlockResponse();
        }
    }
}
