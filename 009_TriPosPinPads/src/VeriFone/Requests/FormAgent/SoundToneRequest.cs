/*
 * Builds the XBEL command that plays a tone. It sends the tone type, interval and repetition
 * count, each after a field separator, and is answered by a SoundToneResponse.
 */
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;
using System.Text;

using TriPos.PinPads.VeriFone.Responses.FormAgent;


namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class SoundToneRequest : RequestHasResponseBase<SoundToneResponse>
    {
        private const string Command = "XBEL";

        /// <summary>
        /// The tone is sent as its number, 0 for Error and 1 for Normal.
        /// </summary>
        public enum SoundTone
        {
            Error = 0,
            Normal = 1
        }

        public SoundTone Tone { get; set; } = SoundTone.Normal;
        public int Interval { get; set; }
        public int Repetitions { get; set; }

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();

            builder.Append(Command);
            builder.Append(PinPadTransport.StringFs);
            builder.Append((int)Tone);
            builder.Append(PinPadTransport.StringFs);
            builder.Append(Interval);
            builder.Append(PinPadTransport.StringFs);
            builder.Append(Repetitions);

            return builder.ToASCIIBytes();
        }

        public override bool Validate()
        {
            // Zero is allowed for both counts, and only negatives fail. For example, Normal with
            // interval 200 and 3 repetitions gives XBEL, FS, 1, FS, 200, FS, 3.
            return Interval >= 0 && Repetitions >= 0;
        }

        public override SoundToneResponse CreateTypeResponse()
        {
            return new SoundToneResponse();
        }
    }
}
