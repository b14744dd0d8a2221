/*
 * Builds one S40 print request carrying a segment of receipt data. The request is the command, a
 * two-character packet indicator (00 first, 01 continuation, 02 final), the field separator, then
 * the segment. Validate accepts only those three indicators and segments of at most 500
 * characters; this class does not split longer data.
 */
using System.Text;
using ServiceStack;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.CXPI;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.VeriFone.Requests.CXPI
{
    public class PrintReceiptRequest : RequestHasResponseBase<PrintReceiptResponse>
    {
        private readonly string moreDataIndicator;

        private readonly string printDataSegment;

        public const int MaxDataSegmentSize = 500;

        private const string Command = "S40";

        public const string FirstPacket = "00";

        public const string ContinuationPacket = "01";

        public const string FinalPacket = "02";

        public PrintReceiptRequest(string moreDataIndicator, string printDataSegment)
        {
            this.moreDataIndicator = moreDataIndicator;
            this.printDataSegment = printDataSegment;
        }

        public override byte[] CreateRequest()
        {
            var request = new StringBuilder();
            request.Append(Command);
            request.Append(moreDataIndicator);
            request.Append(PinPadTransport.StringFs);
            request.Append(printDataSegment);

            Log.Trace(request.ToString());

            return request.ToString().ToAsciiBytes();
        }

        public override bool Validate()
        {
            if (!IsMoreDataIndicatorValid())
            {
                return false;
            }

            // A null segment passes, because a lifted comparison against null is false, and
            // CreateRequest then appends nothing after the separator.
            if (printDataSegment?.Length > MaxDataSegmentSize)
            {
                return false;
            }

            return true;
        }

        private bool IsMoreDataIndicatorValid()
        {
            // string.Equals here is ordinal and case-sensitive, and a null indicator matches none
            // of the three values.
            return string.Equals(moreDataIndicator, FirstPacket) || string.Equals(moreDataIndicator, ContinuationPacket) ||
                   string.Equals(moreDataIndicator, FinalPacket);
        }

        public override PrintReceiptResponse CreateTypeResponse()
        {
            return new PrintReceiptResponse();
        }
    }
}
