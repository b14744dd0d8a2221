/*
 * Contactless EMV flow for CAD credit cards that keeps the EmvContactlessTransactionFlow behaviour
 * and adds only a debug log when it is created.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;

namespace TriPos.Pipeline.Processes.Transactions.Canada.CustomFlows
{
    /// <summary>
    /// This handles contactless EMV CAD credit card.
    /// </summary>
    internal class CadCreditContactlessEmvFlow : EmvContactlessTransactionFlow
    {
        /// <summary>
        /// All arguments, including a null message publisher, go unchanged to the base constructor.
        /// </summary>
        public CadCreditContactlessEmvFlow(ILaneContext laneContext, IHost host, IEmvTransactionFlowDto transactionData, CardData cardData, IChannelMessagePublisher messagePublisher = null)
            : base(laneContext, host, transactionData, cardData, messagePublisher)
        {
            Log.Debug("Initializing the flow for CAD Credit Contactless EMV", transactionData);
        }

        /// <summary>
        /// Passes straight to the base implementation, leaving the post-host, pre-read step as the
        /// base class defines it.
        /// </summary>
        public override Task<OfflineProcessingResult> PostHostProcessingPreReadAsync(IHostResponse hostResponse)
        {
            return base.PostHostProcessingPreReadAsync(hostResponse);
        }
    }
}
