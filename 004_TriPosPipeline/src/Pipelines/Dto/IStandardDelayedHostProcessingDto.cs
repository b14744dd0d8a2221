/*
 * Shared state for a delayed host-processing step: action, custom flow, host response, lane,
 * signature status and the post-host result. These sit on top of the host-processing, host-data,
 * request-id and pin-pad contracts.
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
    public interface IStandardDelayedHostProcessingDto : IHostProcessingDto, IHostDataDto, IRequestId, IPinPadPostHostProcessingDto {
        string Action { get; set; }
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
        ILaneContext Lane { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        /// <summary>
        /// This is the same OfflineProcessingResult type that
        /// ICustomTransactionFlow.PostHostProcessingAsync returns, so that result can be stored
        /// here.
        /// </summary>
        OfflineProcessingResult PostHostProcessingResult { get; set; }
    }
}
