/*
 * Declares the same members as IDelayedHostProcessingDto, Action string included; its redeclared
 * lane, flow, host response, signature status and offline result match the base signatures, so a
 * single property implements each.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IInitializeSignatureStatusDto : IHostProcessingDto, IHostDataDto, IRequestId, IPinPadPostHostProcessingDto
    {
        string Action { get; set; }
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
        ILaneContext Lane { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        OfflineProcessingResult PostHostProcessingResult { get; set; }
    }
}
