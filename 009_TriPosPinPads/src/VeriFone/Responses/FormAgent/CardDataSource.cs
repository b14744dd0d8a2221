/*
 * Byte codes for where card data came from, each one an ASCII letter.
 */
namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    public enum CardDataSource : byte
    {
        Magstripe = 0x4D, //77 'M'
        Nfc = 0x4E, //78 'N'
        Rfid = 0x52, //82 'R'
    }
}
