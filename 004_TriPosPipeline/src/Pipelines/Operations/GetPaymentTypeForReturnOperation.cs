/*
 * Rejects a return whose payment type is already Debit. Debit transactions must use refund
 * instead. Any other payment type, including one not yet set, passes unchanged, so an earlier step
 * has to set PaymentType before this check means anything.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class GetPaymentTypeForReturnOperation : Operation<IGetPaymentTypeForReturnDto>
    {
        public override Task ExecuteAsync(IGetPaymentTypeForReturnDto data)
        {
            if (data.PaymentType == PaymentType.Debit)
            {
                Log.Error("Debit is not supported for return, use refund instead.", data);
                // The status LaneNotConfiguredForDebitTransactions is reported even though the
                // reason is the transaction kind, not the lane configuration.
                throw new TransactionFlowException("Debit is not supported for return, use refund instead.", TransactionFlowStatus.LaneNotConfiguredForDebitTransactions);
            }

            return Task.FromResult(0);
        }
    }
}
