/*
 * Builds the XDIA request that shows an image file at position X, Y. Width, height and a scale
 * code are added only when both dimensions are set. Validate requires X, Y and a non-empty file
 * name.
 */
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class DisplayImageAtRequest : RequestHasResponseBase<DisplayImageAtResponse>
    {
        public int? X { get; set; }

        public int? Y { get; set; }

        public string ImageFileName { get; set; }

        public int? Width { get; set; }

        public int? Height { get; set; }

        public bool Scale { get; set; }

        private const string Command = "XDIA";

        public override byte[] CreateRequest()
        {
            var request = new StringBuilder();
            request.Append(Command);
            request.Append(PinPadTransport.StringFs);
            // A null int? appends nothing, which is why Validate requires X and Y.
            request.Append(X);
            request.Append(PinPadTransport.StringFs);
            request.Append(Y);
            request.Append(PinPadTransport.StringFs);
            request.Append(ImageFileName);
            // If only one dimension is set, neither dimension is sent and Scale is ignored.
            if (Width != null && Height != null)
            {
                request.Append(PinPadTransport.StringFs);
                request.Append(Width);
                request.Append(PinPadTransport.StringFs);
                request.Append(Height);
                request.Append(PinPadTransport.StringFs);
                // Example: 10, 20, "logo.png", 100 by 50, scaled gives
                // "XDIA<FS>10<FS>20<FS>logo.png<FS>100<FS>50<FS>4".
                request.Append(Scale ? 4 : 0);
            }

            return request.ToASCIIBytes();
        }

        public override DisplayImageAtResponse CreateTypeResponse()
        {
            return new DisplayImageAtResponse();
        }

        public override bool Validate()
        {
            return X != null && Y != null && !string.IsNullOrEmpty(ImageFileName);
        }
    }
}
