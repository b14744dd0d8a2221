using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Success or failure of barcode reading.
    /// </summary>
    public enum BarcodeReadResult
    {
        /// <summary>
        /// Barcode read was successful.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Barcode read failure.
        /// </summary>
        Failure = 1,

        /// <summary>
        /// cannot decode barcode image 
        /// </summary>
        BarcodeDataReadError = 2,

        Error,
        Unknown,
    }
}
