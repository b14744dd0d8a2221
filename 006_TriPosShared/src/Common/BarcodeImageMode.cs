using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Barcode image processing modes.
    /// </summary>
    public enum BarcodeImageMode
    {
        /// <summary>
        /// No image mode selected.
        /// </summary>
        None = 0,

        /// <summary>
        /// 1D Image mode selected.
        /// </summary>
        _1D = 1,

        /// <summary>
        /// 2D Image mode selected.
        /// </summary>
        _2D = 2,

        /// <summary>
        /// 2D With bright environment Image mode selected.
        /// </summary>
        _2DforBrightEnvironment = 3,

        /// <summary>
        /// 2D with shiny surface Image mode selected.
        /// </summary>
        _2DforShinySurfaces = 4,
    }
}
