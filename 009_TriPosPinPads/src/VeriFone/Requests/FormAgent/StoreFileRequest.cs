/*
 * Builds the SFL command that announces a file upload. It sends the file name, total length, block
 * size and overwrite flag, each after a field separator. The block size is fixed at 4000, the same
 * size the XDAT block requests use for their read buffer, so their chunks are at most that size.
 * Validate always passes, so an empty name or a zero length is not rejected here.
 */
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;
using TriPos.PinPads.Transport;
using System.Text;
using TriPos.PinPads.VeriFone.Responses.FormAgent;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class StoreFileRequest : RequestHasResponseBase<StoreFileResponse>
    {
        private const string Command = "SFL";
        private const int StoreFileBlockSize = 4000;
        private const string StoreFileOverwriteFlagYes = "1";
        private const string StoreFileOverwriteFlagNo = "0";

        public string FileName { get; set; }

        public long FileLength { get; set; }

        public bool OverWrite { get; set; }

        public override byte[] CreateRequest()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Command);
            sb.Append(PinPadTransport.StringFs);
            sb.Append(FileName);
            sb.Append(PinPadTransport.StringFs);
            sb.Append(FileLength);
            sb.Append(PinPadTransport.StringFs);
            sb.Append(StoreFileBlockSize);
            sb.Append(PinPadTransport.StringFs);
            // The overwrite flag is sent as 1 when OverWrite is true and 0 otherwise.
            sb.Append(OverWrite ? StoreFileOverwriteFlagYes : StoreFileOverwriteFlagNo);
            return sb.ToASCIIBytes();
        }

        public override StoreFileResponse CreateTypeResponse()
        {
            return new StoreFileResponse();
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
