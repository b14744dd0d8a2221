/*
 * Says how a binary packet's length is encoded: as ASCII decimal digits or as big-endian binary.
 */
namespace TriPos.PinPads.VeriFone
{
    internal enum VeriFonePinPadBinaryPacketLengthType
    {
        AsciiDecimal,
        BinaryBigEndian,
    }
}
