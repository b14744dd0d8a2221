/*
 * Processor names numbered by position; Unknown is 0, so an unset value means Unknown.
 */
namespace TriPos.Shared.Common
{
    public enum ProcessorName
    {
        Unknown,
        Gallaria,
        GallariaPws,
        GallariaStoreCard,
        GallariaEws,
        FDCNashville,
        FDCGift,
        FDCCanada,
        Paymentech,
        Global,
        TSYS,
        Paymetric
    }
}
