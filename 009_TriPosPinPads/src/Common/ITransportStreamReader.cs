/*
 * Reads packets from the transport with a timeout, optionally acknowledging them. It can route
 * data through a byte-array event handler that is set and cleared, and it can be started and
 * stopped.
 */
using System;
using TriPos.Shared;

namespace TriPos.PinPads.Common
{
    public interface ITransportStreamReader
    {
        void SetEventHandler(EventHandler<byte[]> eventHandler);

        void ClearEventHandler();

        byte[] ReadPacket(int readTimeout, bool sendAck = true);
        byte[] ReadPacketWithHandler(int readTimeout, bool sendAck = true);
        void StopReader();

        void StartReader();
    }
}
