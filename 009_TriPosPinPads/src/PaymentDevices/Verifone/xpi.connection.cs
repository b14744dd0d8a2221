using System;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
    /// <summary>
    /// Class that supports interacting with a pin pad using the XPI command structure.
    /// </summary>
    public class XpiConnection : TransportDevice, IConnection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XpiConnection"/> class.
        /// </summary>
        /// <param name="transport">The transport.</param>
        /// <param name="packetValidator">The packet validator.</param>
        /// <param name="requestHandler">The request handler.</param>
        public XpiConnection(IPinPadTransport transport, IPacketValidator packetValidator, IRequestHandler requestHandler)
            : base(transport, packetValidator, requestHandler)
        {
        }

        /// <summary>
        /// Tests the the ability to make contact with the device.
        /// </summary>
        /// <param name="requestGuid">check assume request guid</param>
        /// <returns>task boolean - can connect to device</returns>
        public async Task<bool> CheckConnectionAsync(Guid requestGuid)
        {
            // Only the write is checked; no reply is read, so true means the "11" packet was sent,
            // not that the pad answered.
            try
            {
                await WritePacketAsync("11").ConfigureAwait(false);
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
