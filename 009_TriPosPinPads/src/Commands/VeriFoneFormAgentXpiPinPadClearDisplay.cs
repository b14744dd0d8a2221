/*
 * Clears the screen of a Verifone Form Agent XPI pad by sending XCLS, reading the reply within 30
 * seconds and checking it field by field. The injected packet validator checks the reply length
 * before the reply is split, and any failed check raises a PinPadException.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Requests.XPI;
using TriPos.Shared.Extensions;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Commands
{
    public class VeriFoneFormAgentXpiPinPadClearDisplay : IPinPadClearDisplay
    {
        private readonly IPinPadTransport pinPadTransport;
        private readonly IPacketValidator packetValidator;

        protected const int NonUserInputTimeout = 30000;
        private const byte FieldSeparator = PinPadTransport.Fs;
        

        public VeriFoneFormAgentXpiPinPadClearDisplay(IPinPadTransport pinPadTransport, IPacketValidator packetValidator)
        {
            this.pinPadTransport = pinPadTransport;
            this.packetValidator = packetValidator;
        }

        public async Task ClearDisplayAsync(Guid requestGuid)
        {
            // Four command letters, one separator and one status character, so a reply under 6
            // bytes fails validation; "XCLS<FS>1" is exactly 6.
            int minimumLength = "XCLS".Length + 1 + 1;
            byte[] response = await WriteReadPacketAsync("XCLS", NonUserInputTimeout, requestGuid, minimumLength);

            var responseString = response.ToAsciiString();
            // Empty fields are kept, so a reply of "XCLS<FS>" gives two fields with an empty
            // status and then fails the status check.
            var responseParts = responseString.Split(FieldSeparator, StringSplitOptions.None);
            if (responseParts.Length < 2)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneFAXPI XCLS response flds={responseParts.Length}");
            }

            if (responseParts[0] != "XCLS")
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidPindPadResponse} : VerifoneFAXPI XCLS response type={responseParts[0]}");
            }

            // Only a status of "1" counts as success.
            if (responseParts[1] != "1")
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneFAXPI XCLS response returnValue={responseParts[1]}");
            }
        }

        /// <summary>
        /// Reads the reply, then has the validator check its length against the command before
        /// returning it.
        /// </summary>
        private async Task<byte[]> WriteReadPacketAsync(string packet, int readTimeout, Guid requestGuid, int? minLength = null)
        {
            byte[] response = await pinPadTransport.WriteReadPacketAsync(packet, readTimeout);           
            packetValidator.ValidateResponseLength(response, packet, minLength);
            return response;
        }

    }
}
