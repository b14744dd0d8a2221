/*
 * Receipt copy recipient; Merchant is 0, so an unset value means Merchant, not None.
 */
namespace TriPos.Shared.Common
{
    public enum ReceiptCopyType
    {
        Merchant,
        Customer,
        None
    }
}
