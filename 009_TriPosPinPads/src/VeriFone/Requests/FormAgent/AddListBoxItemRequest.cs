/*
 * Builds the XALI command that adds an item to a list box control. It joins the command name and
 * four fields with the transport's field separator and encodes the result as ASCII. Validate gates
 * the fields before sending, and CreateTypeResponse supplies an AddListBoxItemResponse to parse
 * the reply.
 */
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.Shared.Extensions;
using System.Text;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class AddListBoxItemRequest : RequestHasResponseBase<AddListBoxItemResponse>
    {
        private const string Command = "XALI";

        public int ControlId { get; set; }

        public int ItemIndex { get; set; }

        public string ItemText { get; set; }

        public bool KeepCopy { get; set; }

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            builder.Append(Command);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(ControlId);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(ItemIndex);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(ItemText);

            builder.Append(PinPadTransport.StringFs);
            // KeepCopy goes on the wire as the digit 1 or 0, not as the text True or False.
            builder.Append(KeepCopy ? "1" : "0");

            return builder.ToASCIIBytes();
        }

        public override AddListBoxItemResponse CreateTypeResponse()
        {
            return new AddListBoxItemResponse();
        }

        // A ListBox item index cannot be negative (i.e. less than -1).
        // A ListBox item cannot be null, empty or whitespace.
        public override bool Validate()
        {
            // ControlId 0 is accepted, and -1 is the lowest index that passes. For example,
            // ItemIndex -2 or ItemText "  " makes the request invalid.
            return ControlId >= 0 && ItemIndex >= -1 && !string.IsNullOrWhiteSpace(ItemText);
        }
    }
}
