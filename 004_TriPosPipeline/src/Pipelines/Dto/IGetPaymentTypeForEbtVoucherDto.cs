/*
 * Minimal data for EBT voucher payment type selection: the lane and a settable payment type.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IGetPaymentTypeForEbtVoucherDto : IRequestId
    {
        PaymentType PaymentType { get; set; }
        ILaneContext Lane { get; set; }
    }
}
