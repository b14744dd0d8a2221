/*
 * Payment card kinds; None is 0, so an unset value means no payment type.
 */
namespace TriPos.Shared.Common
{
    public enum PaymentType
    {
        None,
        Credit,
        Debit,
        Gift,
        Ebt
    }
}
