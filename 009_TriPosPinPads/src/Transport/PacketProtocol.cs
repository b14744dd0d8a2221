using System;
using System.Globalization;
using System.Net;

namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// Protocol without framing: each chunk of received data is handed on as one message. A
    /// maxMessageSize of zero or less means no size limit.
    /// </summary>
    public class PacketProtocol : IPacketProtocol
    {
        private readonly int maxMessageSize;

        public PacketProtocol(int maxMessageSize)
        {
            this.maxMessageSize = maxMessageSize;
        }

        public Action<byte[]> MessageArrived { get; set; }

        public void DataReceived(byte[] data)
        {
            if ((maxMessageSize > 0) && (data.Length > maxMessageSize))
            {
                throw new ProtocolViolationException(string.Format(
                    "Message length {0} is larger than maximum message size {1}",
                    data.Length.ToString(CultureInfo.InvariantCulture), maxMessageSize.ToString(CultureInfo.InvariantCulture)));
            }
            MessageArrived?.Invoke(data);
        }

        public void ResetBuffer()
        {
        }
    }
}
