/*
 * Sends the 00.0000 message and waits for a reply, treating no reply within the timeout (5000 by
 * default) as normal. Only TimeoutException is swallowed; any other error from the transport
 * reaches the caller.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.Ingenico.Messages
{
    public class OfflineMessage
    {
        private const int ReadTimeout = 1000;
        
        public IPinPadTransport Transport { get; set; }
        public OfflineMessage(IPinPadTransport transport)
        {
            this.Transport = transport;
        }

        public async Task Send(uint timeout = 5000)
        {
            try
            {
                await this.Transport.WriteReadPacketAsync("00.0000", (int)timeout).ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
            }
        }
    }
}
