/*
 * Wraps a pin pad transport so derived payment devices can send packets and get back raw bytes,
 * ASCII text or fields split on a separator. The checked paths send the packet as a string, then
 * hand the response and the request to the packet validator before returning it. The unchecked
 * byte path encodes the string as ASCII and skips validation. The string and field variants are
 * built on the checked byte variant, and each adds one step: first ASCII decoding, then splitting
 * and a field-count check.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.PaymentDevices
{
    public class TransportDevice
    {
        #region Member Variables

        protected IPinPadTransport transport;
        protected readonly IPacketValidator packetValidator;
        protected IRequestHandler requestHandler;

        //Timeout for when something is suppose to be instantaneous
        protected const int NonUserInputTimeout = 10000;

        //Timeout needed for triPOS to wait for the request to be resolved
        protected const int triPOSUserInputTimeout = 75000;

        #endregion

        #region Properties

        public int CardReadTimeout { get; set; }
        /// <summary>
        /// Starts at triPOSUserInputTimeout, 75000, and callers may replace it.
        /// </summary>
        public int UserInputTimeout { get; set; } = triPOSUserInputTimeout;

        /// <summary>
        /// By default the pad gets the same user input timeout that triPOS waits for, and a derived
        /// device can override this to give the pad a different one.
        /// </summary>
        protected virtual int PINPadUserInputTimeout => UserInputTimeout;

        #endregion

        #region Constructors

        public TransportDevice(IPinPadTransport iPinPadTransport, IPacketValidator iPacketValidator, IRequestHandler iRequestHandler)
        {
            packetValidator = iPacketValidator;
            transport = iPinPadTransport;
            requestHandler = iRequestHandler;
        }

        #endregion

        #region Transport

        protected Task WritePacketAsync(string packet)
        {
            return transport.WritePacketAsync(packet);
        }

        protected Task<byte[]> WriteReadPacketAsync(byte[] packet, int readTimeout)
        {
            return transport.WriteReadPacketAsync(packet, readTimeout);
        }

        protected async Task<string> WriteReadPacketStringWithChecksAsync(string packet, int readTimeout, int minLength)
        {
            var response = await WriteReadPacketWithChecksAsync(packet, readTimeout, minLength).ConfigureAwait(false);
            return response.ToAsciiString();
        }

        protected async Task<byte[]> WriteReadPacketWithChecksAsync(string packet, int readTimeout, int? minLength = null)
        {
            var response = await transport.WriteReadPacketAsync(packet, readTimeout).ConfigureAwait(false);
            packetValidator.ValidateResponseLength(response, packet, minLength);
            return response;
        }

        protected async Task<string[]> WriteReadPacketFieldsWithChecksAsync(string packet, int readTimeout, int? minByteLength = null, int? minFieldsLength = null)
        {
            // A null minByteLength becomes 0 here because the string variant takes a plain int.
            var responseString = await WriteReadPacketStringWithChecksAsync(packet, readTimeout, minByteLength ?? 0).ConfigureAwait(false);
            var responses = responseString.Split((char)0x1c);
            // Split never returns an empty array, so the command is the whole packet when the
            // packet has no separator.
            var commandResponse = packet.Split(PinPadTransport.StringFs).FirstOrDefault();
            packetValidator.ValidateResponseFieldsLength(responses, commandResponse, minFieldsLength);
            return responses;
        }

        protected Task<byte[]> WriteReadPacketAsync(string packet, int readTimeout)
        {
            return WriteReadPacketAsync(Encoding.ASCII.GetBytes(packet), readTimeout);
        }

        #endregion
    }
}
