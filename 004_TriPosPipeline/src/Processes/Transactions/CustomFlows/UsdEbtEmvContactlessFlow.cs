/*
 * Specializes the contactless EMV flow for EBT cards: both constructors only log and hand their
 * arguments to the base, the second also keeping a transaction type, and the one override reports
 * that post-host offline processing does not apply.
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
    internal class UsdEbtEmvContactlessFlow : EmvContactlessTransactionFlow
    {
        private readonly TransactionType _transactionType;

        public UsdEbtEmvContactlessFlow(ILaneContext laneContext, IHost host, IEmvTransactionFlowDto transactionData, CardData cardData, IChannelMessagePublisher messagePublisher = null)
            : base(laneContext, host, transactionData, cardData, messagePublisher)
        {
            Log.Debug("Initializing the flow for USD EBT Contactless EMV", transactionData);
        }

        public UsdEbtEmvContactlessFlow(ILaneContext laneContext, IHost host, IEmvTransactionFlowDto transactionData, CardData cardData, TransactionType transactionType = TransactionType.None)
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug("Initializing the host hostTransactionRequest for USD Ebt", transactionData);

            _transactionType = transactionType;
        }

        /// <inheritdoc />
        public override Task<OfflineProcessingResult> PostHostProcessingPreReadAsync(IHostResponse hostResponse)
        {
            // Returns an already completed task holding NotApplicable, so no offline result is
            // produced here whatever hostResponse contains.
            return Task.FromResult(OfflineProcessingResult.NotApplicable);
        }
    }
}
