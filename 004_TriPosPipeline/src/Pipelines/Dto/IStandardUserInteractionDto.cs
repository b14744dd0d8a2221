/*
 * Minimal user-interaction contract: a request id plus a settable custom flow, the same shape as
 * IUserInteractionDto.
 */
using System.Diagnostics.CodeAnalysis;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto {
    public interface IStandardUserInteractionDto : IRequestId {
        CustomTransactionFlow CustomFlow { get; set; }
    }
}
