/*
 * Runs a balance query on top of the MSR flow. It skips every cardholder prompt. After the host
 * replies, it finishes the transaction on the PIN pad and returns Successful. Unlike the base
 * post-host step, it catches nothing here, so a failure from FinishTransactionAsync reaches the
 * caller instead of becoming QueueForLater.
 */
using System.Threading.Tasks;
using TriPos.Shared.Extensions;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows;

internal class BalanceQueryFlow : MsrTransactionFlow
{
	public BalanceQueryFlow
	(
		Common.ILaneContext laneContext,
		Hosts.Interfaces.IHost host,
		Pipelines.Dto.ITransactionFlowDto transactionData,
		Shared.Common.CardData cardData
	)
		: base (laneContext, host, transactionData, cardData)
	{
		Shared.Logging.Log.Debug ("Initializing the host hostTransactionRequest for balance query", transactionData);
	}

	public override Task UserInteractAsync ()
	{
		Shared.Logging.Log.Debug ("No user flow for balance query", TransactionData);
		return Task.FromResult (0);
	}

	public override async Task StandardUserInteractAsync ()
	{
		_ = await Task.FromResult (false);
	}

	public override async Task<Shared.Common.OfflineProcessingResult> PostHostProcessingAsync
	(
		Hosts.Interfaces.IHostResponse hostResponse
	)
	{
		TransactionData.ThrowIfArgIsNull ();
		hostResponse.ThrowIfArgIsNull ();
		var finalizedData = await FinishTransactionAsync (hostResponse).ConfigureAwait (false);

		// The finalized signature and its status are copied back only while the current status
		// still asks for a signature. No balance-specific or unattended-device signature override
		// is applied in this path.
		if (Shared.Common.SignatureStatusCodeExtension.SignatureIsRequired (TransactionData.SignatureStatusCodeDto))
		{
			TransactionData.SignatureData = finalizedData.Signature;
			TransactionData.SignatureStatusCodeDto = finalizedData.SignatureStatusCodeDto;
		}

		return Shared.Common.OfflineProcessingResult.Successful;
	}
}
