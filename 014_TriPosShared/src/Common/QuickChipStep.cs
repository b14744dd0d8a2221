/*
 * Quick-chip stages; PreRead is 0, so an unset step reads as PreRead.
 */
namespace TriPos.Shared.Common
{
    public enum QuickChipStep
    {
        PreRead,
        QuickChip,
        Error
    }
}
