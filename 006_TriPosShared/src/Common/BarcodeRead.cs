/*
 * Holds one barcode read: its result, decoded data and a symbology that starts as Unknown.
 */
namespace TriPos.Shared.Common
{
    public class BarcodeRead
    {
        public BarcodeRead()
        {
            SymbologyCode = BarcodeSymbology.SymbologyCode.Unknown;
        }

        public BarcodeReadResult Result { get; set; }
        public string Data { get; set; }
        public BarcodeSymbology.SymbologyCode SymbologyCode { get; set; }
    }
}
