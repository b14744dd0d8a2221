/*
 * Gift card activation transaction: passes the lane, host and connection status to the shared gift
 * card transaction base, with the GiftCardActivate type fixed.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Messaging;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class GiftCardActivateProcess : GiftCardTransactionProcess
    {
        public GiftCardActivateProcess(ILaneContext laneContext, IHost host, HostConnectionStatus hostConnectionStatus)
            : base(laneContext, host, hostConnectionStatus, TransactionType.GiftCardActivate)
        {
        }
    }
}
