using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    /// <summary>
    /// Adds nothing to the EMV base flow except the initialisation log entry. messagePublisher
    /// defaults to null and is passed to the base unchanged.
    /// </summary>
    internal class UsdDebitEmvFlow : EmvTransactionFlow
    {
        /// <summary>
        /// Initializes the hostTransactionRequest for USD Debit EMV. Handles EMV flows.
        /// </summary>
        /// <param name="laneContext">The ILaneContext.</param>
        /// <param name="host">The IHost.</param>
        /// <param name="transactionData">The ITransactionFlowDto.</param>
        /// <param name="cardData">The CardData.</param>
        /// <param name="messagePublisher">The ChannelMessagePublisher.</param>
        public UsdDebitEmvFlow(
            ILaneContext laneContext, 
            IHost host, 
            IEmvTransactionFlowDto transactionData,
            CardData cardData,
            IChannelMessagePublisher messagePublisher = null)
            : base(laneContext, host, transactionData, cardData, messagePublisher)
        {
            Log.Debug($"Initializing the host hostTransactionRequest for USD Debit EMV", transactionData);
        }

    }
}
