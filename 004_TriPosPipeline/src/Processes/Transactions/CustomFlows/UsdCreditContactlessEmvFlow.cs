/*
 * Sets up the contactless EMV transaction flow for USD credit cards and logs its creation at debug
 * level. Apart from that log line, it behaves like EmvContactlessTransactionFlow.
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
    internal class UsdCreditContactlessEmvFlow : EmvContactlessTransactionFlow
    {
        public UsdCreditContactlessEmvFlow(ILaneContext laneContext, IHost host, IEmvTransactionFlowDto transactionData, CardData cardData, IChannelMessagePublisher messagePublisher = null)
            : base(laneContext, host, transactionData, cardData, messagePublisher)
        {
            Log.Debug("Initializing the flow for USD Credit Contactless EMV", transactionData);
        }

        /// <summary>
        /// Only forwards to the base implementation, so the credit post-host step is unchanged.
        /// </summary>
        public override Task<OfflineProcessingResult> PostHostProcessingPreReadAsync(IHostResponse hostResponse)
        {
            return base.PostHostProcessingPreReadAsync(hostResponse);
        }
    }
}
