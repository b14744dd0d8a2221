/*
 * Specializes the chip EMV flow for EBT cards without changing its behaviour: the first
 * constructor forwards a message publisher to the base, the second passes none and stores a
 * transaction type instead, and both just log the new flow.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    internal class UsdEbtEmvFlow : EmvTransactionFlow
    {
        private readonly TransactionType _transactionType;
        public UsdEbtEmvFlow(ILaneContext laneContext, IHost host, IEmvTransactionFlowDto transactionData, CardData cardData, IChannelMessagePublisher messagePublisher = null)
            : base(laneContext, host, transactionData, cardData, messagePublisher)
        {
            Log.Debug("Initializing the host hostTransactionRequest for USD Ebt EMV", transactionData);
        }

        public UsdEbtEmvFlow(ILaneContext laneContext, IHost host, IEmvTransactionFlowDto transactionData, CardData cardData, TransactionType transactionType = TransactionType.None)
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug("Initializing the host hostTransactionRequest for USD Ebt", transactionData);

            _transactionType = transactionType;
        }
    }
}
