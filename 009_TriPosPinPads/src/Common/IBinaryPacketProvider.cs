/*
 * Returns the array of binary packets for a given pin pad type.
 */
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Common
{
    public interface IBinaryPacketProvider
    {
        PinPadBinaryPacket[] GetBinaryPackets(PinPadType pinPadType);
    }
}
