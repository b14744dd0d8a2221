/*
 * Writes string or byte packets, waiting for an acknowledgement by default, and handles
 * heartbeats.
 */
using TriPos.Shared;

namespace TriPos.PinPads.Common
{
    public interface ITransportStreamWriter
    {
        void WritePacket(string packet, bool waitForAck = true);

        void WritePacket(byte[] packet, bool waitForAck = true);

        void HandleHeartbeats();
    }
}
