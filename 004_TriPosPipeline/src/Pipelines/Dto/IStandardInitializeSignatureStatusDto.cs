/*
 * Shared state for the step that sets up signature status. Its members match
 * IStandardDelayedHostProcessingDto and IStandardZipCodeDto one for one, so a single DTO class can
 * implement all three interfaces.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto {
    /// <summary>
    /// Suppresses StyleCop's SA1402 one-type-per-file rule for this declaration; it changes
    /// analyzer output only, not runtime behavior.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public interface IStandardInitializeSignatureStatusDto : IHostProcessingDto, IHostDataDto, IRequestId, IPinPadPostHostProcessingDto {
        string Action { get; set; }
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
        ILaneContext Lane { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        OfflineProcessingResult PostHostProcessingResult { get; set; }
    }
}
