/*
 * Extends transaction flow data with EMV values: PIN bypass, fallback type and debit account type.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IEmvTransactionFlowDto : ITransactionFlowDto, IRequestId
    {
        bool PinBypassed { get; set; }
        TriPos.Shared.Models.EmvFallbackType EmvFallback { get; set; }
        DebitAccountType DebitAccountType { get; set; }
    }
}
