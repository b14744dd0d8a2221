/*
 * Numbers the multiplexed data channels, with explicit values from 50 to 54.
 */
namespace TriPos.PinPads.Transport
{
    public enum MuxDataChannel
    {
        XPI = 50,
        Barcode = 51,
        Zontalk = 52,
        Control = 53,
        Debug = 54
    }
}
