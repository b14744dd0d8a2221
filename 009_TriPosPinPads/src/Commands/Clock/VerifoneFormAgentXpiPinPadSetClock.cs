/*
 * Sets the device clock over the FormAgent XPI channel: one XCLOCK packet carrying the current UTC
 * time goes out through the shared FormAgent helper, and the reply is checked field by field, with
 * any mismatch raised as a PinPadException.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.VeriFone;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.Commands.Clock
{
   public class VerifoneFormAgentXpiPinPadSetClock : IPinPadSetClock
    {
        private readonly VeriFoneFormAgentPinPadCommon formAgentCommon;

        /// <summary>
        /// Timeout passed to WriteReadPacketAsync; this command waits on no cardholder input.
        /// </summary>
        private const int NonUserInputTimeout = 10000;
        public VerifoneFormAgentXpiPinPadSetClock(VeriFoneFormAgentPinPadCommon formAgentCommon)
        {
            this.formAgentCommon = formAgentCommon;
        }

        /// <summary>
        /// Set Clock Time(VeriFoneFAXPI - XCLOCK)
        /// </summary>
        /// <returns></returns>
        public async Task SetClockAsync(Guid requestGuid)
        {
            var commandBuilder = new StringBuilder("XCLOCK");
            commandBuilder.Append(PinPadTransport.StringFs);
            // The time is sent in UTC as fourteen digits, year first down to seconds, after the
            // field separator.
            commandBuilder.Append(DateTime.Now.ToUniversalTime().ToString("yyyyMMddHHmmss"));

            var response = await formAgentCommon.WriteReadPacketAsync(commandBuilder.ToString(), NonUserInputTimeout, requestGuid,
                "XCLOCK".Length);
            var strResponse = response.ToAsciiString();
            // A good reply splits into at least two fields, XCLOCK and then result code 1;
            // anything else throws.
            var fields = strResponse.Split(PinPadTransport.Fs, StringSplitOptions.None);
            if (fields.Length < 2)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneFAXPI XCLOCK response flds={fields.Length}");
            }

            if (fields[0] != "XCLOCK")
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneFAXPI XCLOCK response type={fields[0]}");
            }
            if (fields[1] != "1") //XCLOCK success
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneFAXPI XCLOCK response code={fields[1]}");
            }
        }
    }

}
