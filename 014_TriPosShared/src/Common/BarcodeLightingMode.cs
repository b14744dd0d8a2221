/*
 * Has two values. ShorterExposure is 0 and is therefore the default.
 */
namespace TriPos.Shared.Common
{
    public enum BarcodeLightingMode
    {
        ShorterExposure,
        LongerExposure
    }
}
