/*
 * Gift card close process whose behaviour all comes from GiftCardTransactionProcess; the
 * constructor only passes the lane, host and connection status along with
 * TransactionType.GiftCardClose.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class GiftCardCloseProcess : GiftCardTransactionProcess
    {
        public GiftCardCloseProcess(ILaneContext laneContext, IHost host, HostConnectionStatus hostConnectionStatus)
              : base(laneContext, host, hostConnectionStatus, TransactionType.GiftCardClose)
        {
        }
    }
}
