/*
 * Holds what pin pad steps need after the host call: lane, custom flow, host response, signature
 * status code and offline post-host result. Other DTOs inherit it and redeclare these members.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IPinPadPostHostProcessingDto : IRequestId
    {
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
        ILaneContext Lane { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        OfflineProcessingResult PostHostProcessingResult { get; set; }
    }
}
