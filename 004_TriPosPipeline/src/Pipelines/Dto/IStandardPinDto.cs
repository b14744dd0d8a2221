/*
 * Host-processing state for the PIN step, adding debit controls to the usual action, flow, host
 * response, lane, signature and post-host members.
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
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public interface IStandardPinDto : IHostProcessingDto, IHostDataDto, IRequestId, IPinPadPostHostProcessingDto {
        string Action { get; set; }
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
        ILaneContext Lane { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        OfflineProcessingResult PostHostProcessingResult { get; set; }
        /// <summary>
        /// IsCardDebitCapable is get-only, so a step can read it but cannot change it here.
        /// AllowDebit is writable, so a step can switch debit on or off for this transaction
        /// independently of the capability.
        /// </summary>
        bool IsCardDebitCapable { get; }
        bool AllowDebit { get; set; }
    }
}
