/*
 * Rebuilds messages from a byte stream that arrives in chunks of any size, where each message is a
 * two-byte length, high byte first, followed by that many bytes. DataReceived copies incoming
 * bytes into either the length buffer or the message buffer and calls ReadCompleted after each
 * copy. ReadCompleted advances the shared bytesReceived counter and switches between the two
 * phases. Each completed message is passed to MessageArrived.
 */
namespace TriPos.PinPads.Transport
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Net;

    public class LengthPrefixPacketProtocol : IPacketProtocol
    {
        private byte[] lengthBuffer;
        /// <summary>
        /// Null while the length is being read; allocated to the announced size once both length
        /// bytes are in.
        /// </summary>
        private byte[] dataBuffer;
        /// <summary>
        /// Counts bytes of the current phase and resets to 0 at each phase change.
        /// </summary>
        private int bytesReceived;
        /// <summary>
        /// Zero or less turns the size check off.
        /// </summary>
        private int maxMessageSize;

        public LengthPrefixPacketProtocol(int maxMessageSize)
        {
            this.lengthBuffer = new byte[this.lengthBufferSize];
            this.maxMessageSize = maxMessageSize;
        }

        public Action<byte[]> MessageArrived { get; set; }

        [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "lengthBufferSize", Justification = "Maintaining naming convention"), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private int lengthBufferSize { get; } = 2;

        /// <summary>
        /// Chunks may split the length or the body anywhere. For 00 03 41 42 43 split as 00 | 03 41
        /// 42 43, the first call stores one length byte; the second completes length 3, copies the
        /// three body bytes and raises MessageArrived once.
        /// </summary>
        public void DataReceived(byte[] data)
        {
            var offset = 0;
            while (offset != data.Length)
            {
                var available = data.Length - offset;
                if (this.dataBuffer == null)
                {
                    var needed = this.lengthBuffer.Length - this.bytesReceived;
                    var toCopy = Math.Min(needed, available);
                    Array.Copy(data, offset, this.lengthBuffer, this.bytesReceived, toCopy);
                    offset += toCopy;
                    this.ReadCompleted(toCopy);
                    continue;
                }
                else
                {
                    var needed = this.dataBuffer.Length - this.bytesReceived;
                    var toCopy = Math.Min(needed, available);
                    Array.Copy(data, offset, this.dataBuffer, this.bytesReceived, toCopy);
                    offset += toCopy;
                    this.ReadCompleted(toCopy);
                }
            }
        }

        private void ReadCompleted(int count)
        {
            this.bytesReceived += count;
            if (this.dataBuffer == null)
            {
                if (this.bytesReceived != this.lengthBufferSize)
                {
                    return;
                }
                var length = this.GetLength();
                if (length < 0)
                {
                    throw new ProtocolViolationException("Message length is less than zero");
                }
                if ((this.maxMessageSize > 0) && (length > this.maxMessageSize))
                {
                    throw new ProtocolViolationException(string.Format(
                        "Message length {0} is larger than maximum message size {1}",
                        length.ToString(CultureInfo.InvariantCulture), this.maxMessageSize.ToString(CultureInfo.InvariantCulture)));
                }
                // A zero length gives an empty buffer. The empty message is raised on the next
                // loop pass, which needs more input in the same call or a later one.
                this.dataBuffer = new byte[length];
                this.bytesReceived = 0;
            }
            else
            {
                if (this.bytesReceived != this.dataBuffer.Length)
                {
                    return;
                }
                // The handler receives the filled array itself; the field is then cleared, so the
                // next message gets a new array.
                this.MessageArrived?.Invoke(this.dataBuffer);
                this.dataBuffer = null;
                this.bytesReceived = 0;
            }
        }

        private int GetLength()
        {
            // High byte first: the bytes 0x01 0x02 give 258.
            return (this.lengthBuffer[0] << 8) + this.lengthBuffer[1];
        }

        public void ResetBuffer()
        {
            return;
        }
    }
}
