/*
 * Has six values numbered 0 to 5 in declaration order. None is at zero.
 */
namespace TriPos.Shared.Common
{
    public enum EmvDataEncryption
    {
        None,
        DataVariantZalvatiaMxFormat,
        PinVariantMercuryFormat,
        DataVariantTrack2Data,
        DataVariantUppFormat,

        DataVariantUppGeneric3DesDukptFormat
    }
}
