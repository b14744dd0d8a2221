/*
 * Lists the check digit methods a packet may use: none, LRC, binary or CRC.
 */
namespace TriPos.PinPads.Transport
{
    internal enum CheckDigitMethod
    {
        None,
        Lrc,
        Binary,
        Crc
    }
}
