/*
 * Refund payment type data: store-and-forward and host data, read-only flags for cards limited to
 * credit, debit, gift or EBT, the lane and a settable payment type.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IGetPaymentTypeForRefundDto : IStoreAndForwardDto, IHostDataDto, IRequestId
    {
        bool IsCardCreditOnly { get; }
        bool IsCardDebitOnly { get; }
        bool IsCardGiftOnly { get; }
        bool IsCardEbtOnly { get; }
        ILaneContext Lane { get; set; }
        PaymentType PaymentType { get; set; }
    }
}
