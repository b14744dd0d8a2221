/*
 * Minimal data for force payment type choice: settable payment type and read-only credit
 * capability.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IGetPaymentTypeForForceDto : IRequestId
    {
        PaymentType PaymentType { get; set; }
        bool IsCardCreditCapable { get; }
    }
}
