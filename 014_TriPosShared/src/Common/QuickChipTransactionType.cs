/*
 * Transaction kinds for quick chip; None is 0 and the default.
 */
namespace TriPos.Shared.Common
{
    public enum QuickChipTransactionType
    {
        None,
        Sale,
        Authorization,
        ForceCredit,
        Refund
    }
}
