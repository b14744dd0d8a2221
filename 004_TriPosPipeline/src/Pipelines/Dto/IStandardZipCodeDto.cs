/*
 * State for the zip-code step: action, custom flow, host response, lane, signature status and the
 * post-host result, layered on the host-processing, host-data, request-id and pin-pad contracts.
 * It has the same member set as the delayed-host and signature-status DTOs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IStandardZipCodeDto : IHostProcessingDto, IHostDataDto, IRequestId, IPinPadPostHostProcessingDto
    {
        string Action { get; set; }
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
        ILaneContext Lane { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        OfflineProcessingResult PostHostProcessingResult { get; set; }
    }
}
