/*
 * Sets up the contactless EMV flow for USD debit cards and logs its creation. It differs from the
 * base flow only in its post-host step, which approves without a signature.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    internal class UsdDebitEmvContactlessFlow : EmvContactlessTransactionFlow
    {
        public UsdDebitEmvContactlessFlow(ILaneContext laneContext, IHost host, IEmvTransactionFlowDto transactionData, CardData cardData, IChannelMessagePublisher messagePublisher = null)
            : base(laneContext, host, transactionData, cardData, messagePublisher)
        {
            Log.Debug("Initializing the flow for USD Debit Contactless EMV", transactionData);
        }

        //IF USD DEBIT THEN SKIP ONLINE IN POST HOST PROCESSING
        public override Task<OfflineProcessingResult> PostHostProcessingPreReadAsync(IHostResponse hostResponse)
        {
            // The host response is ignored and no base processing runs. Each call returns an
            // already completed task that approves with no signature required.
            return Task.FromResult(OfflineProcessingResult.ApproveNoSignature);
        }
    }
}
