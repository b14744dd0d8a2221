/*
 * Combines host processing and host data for finishing an EMV transaction. Custom flow, host
 * response, signature status and post-host result restate IHostProcessingDto members with
 * identical signatures.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;


namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface ICompleteEmvTransactionDto : IHostProcessingDto, IHostDataDto, IRequestId
    {
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        OfflineProcessingResult PostHostProcessingResult { get; set; }
    }
}
