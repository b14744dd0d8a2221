using System.Threading;
using System.Threading.Tasks;

namespace TriPos.PinPads.Configuration
{
    /// <summary>
    /// Barcode reader setup run before a scan.
    /// </summary>
    public interface IBarcodeConfig
    {
        /// <summary>
        /// Configure the barcode reader symbolized and set the barcode reader to fire trigger for scanning
        /// </summary>
        /// <param name="requestId">Id of the request</param>
        /// <param name="cancellationToken">Triggers when we want to abort the request before it finishes</param>
        Task ConfigureBarcodeReader(System.Guid requestId, CancellationToken cancellationToken);
    }
}
