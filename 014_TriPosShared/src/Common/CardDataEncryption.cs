/*
 * Lists eight encryption format values numbered 0 to 7 in order, with None at zero. Data-variant
 * and PIN-variant formats are interleaved.
 */
namespace TriPos.Shared.Common
{
    public enum CardDataEncryption
    {
        None,
        DataVariantZalvatiaFormat,
        PinVariantZalvatiaFormat,
        PinVariantMercuryFormat,
        DataVariantZalvatiaMxFormat,
        DataVariantZalvatiaCxpiFormat,
        DataVariantOnGuardFormat,
        DataVariantUppGeneric3DesDukptFormat,
    }
}
