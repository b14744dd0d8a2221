/*
 * Has explicit values 0 to 4. The leading underscores let member names start with digits.
 */
namespace TriPos.Shared.Common
{
    public enum BarcodeImageMode
    {
        None = 0,
        _1D = 1,
        _2D = 2,
        _2DforBrightEnvironment = 3,
        _2DforShinySurfaces = 4,
    }
}
