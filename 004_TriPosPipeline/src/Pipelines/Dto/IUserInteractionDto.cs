/*
 * Minimal contract for user-interaction steps: a request id and a settable custom flow. It has the
 * same shape as IStandardUserInteractionDto, but the two types are not related by inheritance.
 */
using System.Diagnostics.CodeAnalysis;
using TriPos.Pipeline.Common;
using TriPos.Shared.Requests;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;

namespace TriPos.Pipeline.Pipelines.Dto {
    /// <summary>
    /// Used for dto for user interaction
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public interface IUserInteractionDto : IRequestId {
        CustomTransactionFlow CustomFlow { get; set; }
    }
}
