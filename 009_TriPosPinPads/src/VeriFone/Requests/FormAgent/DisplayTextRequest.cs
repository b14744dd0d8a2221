/*
 * Encodes an XDTX command that draws text on the pin pad. The fields are position, wrap limits,
 * option flags, font name and size, the text, and then three colors. Fields are split by the
 * transport's field separator, except the three colors, which share one last field joined by '|'.
 * The defaults set a 22-size VeraMono font, visible text with a transparent background, black on
 * white. Validate only insists that Text is non-empty.
 */
using System;
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class DisplayTextRequest : RequestHasResponseBase<DisplayTextResponse>
    {
        private const string Command = "XDTX";

        public int X { get; set; }
        public int Y { get; set; }

        /// <summary>
        /// The wrap limits are sent as-is in the third and fourth fields, after X and Y.
        /// </summary>
        public int WrapRow { get; set; } = 150;
        public int WrapColumn { get; set; } = 1000;

        public string FontName { get; set; } = "VeraMono";
        public int FontSize { get; set; } = 22;

        public string Text { get; set; } = null;

        public DisplayTextOptions Options { get; set; } = DisplayTextOptions.Visible | DisplayTextOptions.IgnoreHeight | DisplayTextOptions.TransparentBackground;

        public PinPadColor BackgroundColor { get; set; } = PinPadColor.White;
        public PinPadColor ForegroundColor { get; set; } = PinPadColor.Black;
        public PinPadColor SelectionColor { get; set; } = PinPadColor.Black;

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            builder.Append(Command);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(X);
            builder.Append(PinPadTransport.StringFs);
            builder.Append(Y);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(WrapRow);
            builder.Append(PinPadTransport.StringFs);
            builder.Append(WrapColumn);

            builder.Append(PinPadTransport.StringFs);
            // The flag set is sent as the decimal value of its combined bits. For example,
            // combined bits equal to 13 go out as "13".
            builder.Append(FormatFlagsToIntString(Options));
            builder.Append(PinPadTransport.StringFs);
            builder.Append(FontName);
            builder.Append(PinPadTransport.StringFs);
            builder.Append(FontSize);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(Text);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(FormatColorToRGB(BackgroundColor));
            // The last field holds background, foreground and selection colors in that order,
            // joined by '|' rather than the field separator.
            builder.Append("|");
            builder.Append(FormatColorToRGB(ForegroundColor));
            builder.Append("|");
            builder.Append(FormatColorToRGB(SelectionColor));

            return builder.ToASCIIBytes();
        }

        private string FormatFlagsToIntString(DisplayTextOptions options)
        {
            return ((int)options).ToString();
        }

        private string FormatColorToRGB(PinPadColor color)
        {
            // Each channel is written as two uppercase hex digits, so R=255, G=128, B=0 becomes
            // FF8000.
            return string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        public override DisplayTextResponse CreateTypeResponse()
        {
            return new DisplayTextResponse();
        }

        public override bool Validate()
        {
            // Whitespace-only text passes this check. Position, font and wrap values are not
            // checked.
            return !String.IsNullOrEmpty(Text);
        }
    }
}
