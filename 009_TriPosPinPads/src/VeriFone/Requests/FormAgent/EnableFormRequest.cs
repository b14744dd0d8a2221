/*
 * Encodes the XEFM command, which carries one flag field. The flag is 1 when EnableForm is true,
 * to enable the displayed form, and 0 to disable the active one. No typed response is expected,
 * and validation always passes.
 */
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class EnableFormRequest : RequestBase
    {
        private const string Command = "XEFM";
        private const string EnableCurrentlyDisplayedForm = "1";
        private const string DisableCurrentlyActiveForm = "0";

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            builder.Append(Command);
            builder.Append(PinPadTransport.StringFs);
            builder.Append(EnableForm ? EnableCurrentlyDisplayedForm : DisableCurrentlyActiveForm);

            return builder.ToString().GetAsciiBytes();
        }

        public override bool Validate()
        {
            return true;
        }

        public bool EnableForm { get; set; }
    }
}
