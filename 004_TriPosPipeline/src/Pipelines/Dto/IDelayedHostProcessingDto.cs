/*
 * Merges host processing, host data and pin pad post-host processing, adding an Action string.
 * Lane, custom flow, host response, signature status and offline result are redeclared with
 * matching types, so one implementing property satisfies every base interface.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IDelayedHostProcessingDto : IHostProcessingDto, IHostDataDto, IRequestId, IPinPadPostHostProcessingDto
    {
        string Action { get; set; }
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
        ILaneContext Lane { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        OfflineProcessingResult PostHostProcessingResult { get; set; }
    }
}
