using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Barcode ciamera exposure modes
    /// </summary>
    public enum BarcodeLightingMode
    {
        /// <summary>
        /// Camera is in shorter exposure mode for better barcode decoding.
        /// </summary>
        ShorterExposure = 0,

        /// <summary>
        /// Camera is in longer exposure mode for better barcode decoding.
        /// </summary>
        LongerExposure = 1,
    }
}
