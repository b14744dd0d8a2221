/*
 * Minimal data for payment account type choice: read-only credit capability and settable payment
 * type.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IGetPaymentTypeForPaymentAccountDto : IRequestId
    {
        bool IsCardCreditCapable { get; }
        PaymentType PaymentType { get; set; }
    }
}
