/*
 * The narrowest pre-host contract. Beyond the request id, it exposes only the custom flow and the
 * host response, both settable, so steps typed against it cannot reach card or amount data.
 */
using System.Diagnostics.CodeAnalysis;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto {
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public interface IStandardPreHostProcessingDto : IRequestId {
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
    }
}
