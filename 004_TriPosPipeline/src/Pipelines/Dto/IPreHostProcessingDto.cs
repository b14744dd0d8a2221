/*
 * Minimal data for work before the host call: custom flow and a settable host response.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IPreHostProcessingDto : IRequestId
    {
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
    }
}
