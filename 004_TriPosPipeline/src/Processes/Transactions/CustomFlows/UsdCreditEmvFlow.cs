/*
 * Creates the USD credit EMV flow. It adds a debug log to the EmvTransactionFlow constructor and
 * passes the optional message publisher, null by default, through unchanged.
 */
namespace TriPos.Pipeline.Processes.Transactions.CustomFlows;

internal class UsdCreditEmvFlow : EmvTransactionFlow
{
	public UsdCreditEmvFlow (Common.ILaneContext laneContext,
														Hosts.Interfaces.IHost host,
														Pipelines.Dto.IEmvTransactionFlowDto transactionData,
														Shared.Common.CardData cardData,
														Shared.Messaging.IChannelMessagePublisher messagePublisher = null)
		: base(laneContext, host, transactionData, cardData, messagePublisher)
	{
		Shared.Logging.Log.Debug ("Initializing the flow for USD Credit EMV", transactionData);
	}
}
