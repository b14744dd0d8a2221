using System;

namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// Interface for packet protocols, which read packets (messages) from a stream of bytes
    /// </summary>
    public interface IPacketProtocol
    {
        /// <summary>
        /// Called by host when data is received
        /// </summary>
        void DataReceived(byte[] data);

        /// <summary>
        /// Packet protocol calls this action when a packet has been received
        /// </summary>
        Action<byte[]> MessageArrived { get; set; }

        /// <summary>
        /// Drops any partly received packet so the next data starts a fresh one.
        /// </summary>
        void ResetBuffer();
    }
}
