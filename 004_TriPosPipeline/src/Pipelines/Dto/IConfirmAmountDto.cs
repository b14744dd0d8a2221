/*
 * Base data for pin pad amount confirmation prompts; the fee, surcharge, original, tip and total
 * confirmation DTOs extend it.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IConfirmAmountDto : IRequestId
    {
        bool IsPinPadInteractiveMode { get; set; }
        ILaneContext Lane { get; set; }
        PaymentType PaymentType { get; set; }
        EbtTypeSelection? EbtType { get; set; }
        decimal FoodStampAmount { get; set; }
    }
}
