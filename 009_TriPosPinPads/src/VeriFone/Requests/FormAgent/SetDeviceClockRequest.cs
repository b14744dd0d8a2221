/*
 * Builds the XCLOCK command that sets the device clock from CurrentDateTime. That value defaults
 * to the local time at the moment the request object is constructed, not when it is sent.
 */
using System;
using System.Linq;
using System.Text;

using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;

using TriPos.Shared.Extensions;

using TriPos.PinPads.VeriFone.Responses.FormAgent;


namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class SetDeviceClockRequest : RequestHasResponseBase<SetDeviceClockResponse>
    {
        private const string Command = "XCLOCK";

        public DateTime CurrentDateTime { get; set; } = DateTime.Now;

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            builder.Append(Command);
            builder.Append(PinPadTransport.StringFs);
            // The time is converted to UTC and then written as 14 digits: year, month, day, and
            // hours on the 24-hour clock, minutes and seconds. ToUniversalTime treats an
            // Unspecified kind as local and leaves a Utc value unchanged.
            builder.Append(CurrentDateTime.ToUniversalTime().ToString("yyyyMMddHHmmss"));
            return builder.ToASCIIBytes();
        }

        public override SetDeviceClockResponse CreateTypeResponse()
        {
            return new SetDeviceClockResponse();
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
