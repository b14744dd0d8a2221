/*
 * Stored transaction states; Stored is 0, so an unset state reads as Stored.
 */
namespace TriPos.Shared.Common
{
    public enum StoredTransactionState
    {
        Stored,
        Processing,
        Processed,
        Error,
        Deleted
    }
}
