/*
 * Gathers the state used by a step named for the debit-to-credit check: action, custom flow, host
 * response, lane context and a settable PinVerified flag. It also inherits the host-processing,
 * host-data, request-id and pin-pad post-host contracts.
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
    public interface IStandardCheckIfDebitShouldBeConvertedToCreditDto : IHostProcessingDto, IHostDataDto, IRequestId, IPinPadPostHostProcessingDto
    {
        string Action { get; set; }
        CustomTransactionFlow CustomFlow { get; set; }
        IHostResponse HostResponse { get; set; }
        ILaneContext Lane { get; set; }
        bool PinVerified { get; set; }
    }
}
