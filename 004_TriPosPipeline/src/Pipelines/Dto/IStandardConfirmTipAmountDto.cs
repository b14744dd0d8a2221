/*
 * Contract for confirming a tip. It carries the original amount, the tip amount and the tip
 * options, and exposes a get-only total that cannot be assigned through this interface.
 */
using System.Diagnostics.CodeAnalysis;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto {
    public interface IStandardConfirmTipAmountDto : IConfirmAmountDto, IRequestId {
        decimal OriginalAmount { get; set; }
        decimal TipAmount { get; set; }
        TipOptionsDto TipOptions { get; set; }
        decimal TotalAmount { get; }
    }
}
