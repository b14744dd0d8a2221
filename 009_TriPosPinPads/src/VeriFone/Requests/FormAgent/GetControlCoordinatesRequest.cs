/*
 * Builds the XGCC command, which asks for the coordinates of one control by id. The reply is
 * parsed through a GetControlCoordinatesResponse.
 */
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class GetControlCoordinatesRequest : RequestHasResponseBase<GetControlCoordinatesResponse>
    {
        private const string Command = "XGCC";

        public int? ControlId { get; set; }

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            builder.Append(Command);
            builder.Append(PinPadTransport.StringFs);
            // A null ControlId appends nothing, leaving an empty field after the separator.
            // Validate rejects that case.
            builder.Append(ControlId);

            return builder.ToASCIIBytes();
        }

        public override bool Validate()
        {
            return ControlId != null;
        }

        public override GetControlCoordinatesResponse CreateTypeResponse()
        {
            return new GetControlCoordinatesResponse();
        }
    }
}
