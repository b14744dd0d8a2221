/*
 * Gift card reload transaction; the shared gift card base does the work, with the transaction type
 * fixed to GiftCardReload.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Messaging;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class GiftCardReloadProcess : GiftCardTransactionProcess
    {
        public GiftCardReloadProcess(ILaneContext laneContext, IHost host, HostConnectionStatus hostConnectionStatus) : base(laneContext, host,
            hostConnectionStatus, TransactionType.GiftCardReload)
        {
        }
    }
}
