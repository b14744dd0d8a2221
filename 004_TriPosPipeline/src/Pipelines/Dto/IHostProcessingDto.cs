/*
 * Extends host data with processing outcomes: custom flow, host response, signature status and
 * post-host offline result. AccountNumber, CashbackAmount, Lane and TotalAmount repeat
 * IHostDataDto members with identical signatures, so one implementation serves both.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IHostProcessingDto : IHostDataDto, IRequestId
	{
		string AccountNumber { get; set; }
		CustomTransactionFlow CustomFlow { get; set; }
		decimal CashbackAmount { get; set; }
		IHostResponse HostResponse { get; set; }
		ILaneContext Lane { get; set; }
		SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
		decimal TotalAmount { get; }
        OfflineProcessingResult PostHostProcessingResult { get; set; }
    }
}
