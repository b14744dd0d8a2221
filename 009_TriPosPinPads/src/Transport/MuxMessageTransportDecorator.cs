/*
 * Carries messages over one MUX channel of an inner transport. Writes pass through the wrapper
 * chain, first the delimited wrapper and then the MUX frame, before going to the inner transport,
 * and reads are unwrapped in the reverse order. Opening and closing the channel skip that chain:
 * they send bare MUX channel command frames straight to the inner transport and wait for a reply.
 * IsConnected reflects only the last acknowledged open or close on this decorator, not the state
 * of the inner transport.
 */
using System;
using TriPos.Shared.Logging;

using System.Threading.Tasks;

namespace TriPos.PinPads.Transport
{
    public class MuxMessageTransportDecorator : TransportDecorator
    {
        /// <summary>
        /// Opens the channel.
        /// </summary>
        private const byte OpenChannel = 0x6F;
        /// <summary>
        /// Closes the channel.
        /// </summary>
        private const byte CloseChannel = 0x63;
        /// <summary>
        /// The command server ACKNOWLEDGE Code.
        /// </summary>
        private const byte ChannelCommandAck = 0x61;
        private const int OpenCloseChannelMaxtries = 3;
        private const int OpenCloseChannelTimeout = 10000;

        private bool isConnected;
        public override bool IsConnected => isConnected;

        public MuxMessageTransportDecorator(IPinPadTransport transport) : base(transport)
        {
            // The MUX wrapper holds the delimited wrapper as its inner wrapper, so WrapMessage
            // applies the inner wrapping first and UnwrapMessage strips the MUX frame first.
            MessageWrapper = new MUXMessageWrapper() { MessageWrapper = new DelimitedMessageWrapper() };
        }

        public override bool IsSameConnection(IPinPadTransport transport)
        {
            // This only matches another MUX decorator; a plain transport over the same port is
            // treated as a different connection.
            return transport is MuxMessageTransportDecorator decorated && Transport.IsSameConnection(decorated.Transport);
        }

        public override async Task<byte[]> ReadPacketAsync(int timeout, bool sendAck = true)
        {
            //End of the line for the raw data from serial port, Walk through unwrap chain
            byte[] unwrapedMessage = await Transport.ReadPacketAsync(timeout, sendAck).ConfigureAwait(false);

            if (MessageWrapper != null)
            {
                // A frame whose header does not name this channel comes back unchanged, while a
                // frame with a bad CRC throws ArgumentException.
                unwrapedMessage = MessageWrapper.UnwrapMessage(unwrapedMessage);
            }

            return unwrapedMessage;
        }

        public override async Task WritePacketAsync(byte[] data, bool waitForAck)
        {
            await WritePacketAsync(data, waitForAck, System.Threading.CancellationToken.None).ConfigureAwait(false);
        }

        public override async Task WritePacketAsync(byte[] data, bool waitForAck, System.Threading.CancellationToken cancellationToken)
        {
            byte[] wrappedMessage = data;
            if (MessageWrapper != null)
            {
                //Wrap the core message and pass it to the next decorator
                wrappedMessage = MessageWrapper.WrapMessage(data);
            }

            await Transport.WritePacketAsync(wrappedMessage, waitForAck, cancellationToken).ConfigureAwait(false);
        }

        public async Task<bool> OpenChannelAsync(Guid requestGuid)
        {
            // The command frame is six bytes: FF 5A, the command byte, the channel number and a
            // two-byte CRC, with no data or length field.
            byte[] data = (MessageWrapper as MUXMessageWrapper)?.GetChannelMessage(OpenChannel);

            for (int i = 0; i < OpenCloseChannelMaxtries; i++)
            {
                // No transport-level ACK is waited for or sent, because the MUX reply frame itself
                // is the acknowledgement.
                await Transport.WritePacketAsync(data, waitForAck: false);
                byte [] reply = await Transport.ReadPacketAsync(OpenCloseChannelTimeout, sendAck: false);
                
                // A reply shorter than six bytes or not starting with FF 5A yields null, which
                // counts as a failed try.
                byte? messageReply = (MessageWrapper as MUXMessageWrapper)?.GetChannelMessageReply(reply);
                if (messageReply.HasValue && messageReply == ChannelCommandAck)
                {
                    // Only an acknowledged open sets the flag; failing all three tries leaves it
                    // as it was.
                    isConnected = true;
                    return true;
                }
            }

            Log.Warn($"After {OpenCloseChannelMaxtries} tries, the open channel command did not receive an ACK.", requestGuid);
            
            return false;
        }

        public async Task<bool> CloseChannelAsync(Guid requestGuid)
        {
            byte[] data = (MessageWrapper as MUXMessageWrapper)?.GetChannelMessage(CloseChannel);

            for (int i = 0; i < OpenCloseChannelMaxtries; i++)
            {
                await Transport.WritePacketAsync(data, waitForAck: false).ConfigureAwait(false);
                byte[] reply = await Transport.ReadPacketAsync(OpenCloseChannelTimeout, sendAck:false).ConfigureAwait(false);
                byte? messageReply = (MessageWrapper as MUXMessageWrapper)?.GetChannelMessageReply(reply);
                if (messageReply.HasValue && messageReply == ChannelCommandAck)
                {
                    isConnected = false;
                    return true;
                }
            }

            Log.Warn($"After {OpenCloseChannelMaxtries} tries, the close channel command did not receive an ACK.", requestGuid);

            return false;
        }
    }
}
