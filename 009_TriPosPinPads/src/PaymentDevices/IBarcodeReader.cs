/*
 * Defines barcode scanning, where options defaults to null, and a property through which a device
 * exposes its reader.
 */
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IBarcodeReader
    {
        Task<BarcodeRead> ScanBarcodeAsync(BarcodeScanOptions options = null);
    }

    public interface IBarcodeReaderCapable
    {
        IBarcodeReader BarcodeReader { get; set; }
    }
}
