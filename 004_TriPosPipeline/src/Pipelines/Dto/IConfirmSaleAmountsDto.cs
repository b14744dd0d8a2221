/*
 * Carries the amounts, tip settings, lane and PIN pad mode that the sale-amount confirmation step
 * reads and updates. TotalAmount is read-only here, so users of this interface cannot set it.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IConfirmSaleAmountsDto : IRequestId
    {
        decimal ConvenienceFeeAmount { get; set; }
        bool IsPinPadInteractiveMode { get; set; }
        ILaneContext Lane { get; set; }
        decimal OriginalAmount { get; set; }
        decimal TipAmount { get; set; }
        decimal TotalAmount { get; }
        TipOptionsDto TipOptions { get; set; }
        bool ConfirmOriginalAmount { get; set; }
    }
}
