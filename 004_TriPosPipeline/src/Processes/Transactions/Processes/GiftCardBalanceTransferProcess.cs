/*
 * Gift card balance transfer process: all behaviour comes from GiftCardTransactionProcess, and
 * this class only fixes the transaction type to GiftCardBalanceTransfer for the given lane, host
 * and connection status.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class GiftCardBalanceTransferProcess : GiftCardTransactionProcess
    {
        public GiftCardBalanceTransferProcess(ILaneContext laneContext, IHost host, HostConnectionStatus hostConnectionStatus)
                : base(laneContext, host, hostConnectionStatus, TransactionType.GiftCardBalanceTransfer)
        {
     
        }
    }
}
