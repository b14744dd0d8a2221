/*
 * Holds a received packet's bytes with its receive state.
 */
namespace TriPos.PinPads.Transport
{
    public class PacketData
    {
        internal byte[] ReturnValue { get; set; }
        internal ReceivePacketState ReceivePacketState { get; set; }
    }
}
