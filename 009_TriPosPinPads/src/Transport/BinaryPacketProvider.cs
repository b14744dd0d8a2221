using TriPos.PinPads.Common;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// Gives the binary packets (packets whose data may hold the framing bytes) a PIN pad type
    /// embeds in its messages. No pad type in this code defines any, so every type gets none.
    /// </summary>
    public class BinaryPacketProvider : IBinaryPacketProvider
    {
        public static BinaryPacketProvider Instance { get; } = new BinaryPacketProvider();

        public PinPadBinaryPacket[] GetBinaryPackets(PinPadType pinPadType)
        {
            return new PinPadBinaryPacket[0];
        }
    }
}
