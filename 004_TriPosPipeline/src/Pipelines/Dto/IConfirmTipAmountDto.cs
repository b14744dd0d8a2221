/*
 * Adds original amount, tip amount and tip options to confirmation data; TotalAmount is get-only,
 * so it is read, never assigned.
 */
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IConfirmTipAmountDto : IConfirmAmountDto, IRequestId
    {
        decimal OriginalAmount { get; set; }
        decimal TipAmount { get; set; }
        TipOptionsDto TipOptions { get; set; }
        decimal TotalAmount { get; }
    }
}
