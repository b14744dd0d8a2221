/*
 * Sets the payment type for a force transaction. Only credit capable cards are accepted, and the
 * payment type is always set to Credit. Any other card is logged and rejected with a
 * CardNotSupported PinPadException before PaymentType is touched.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class GetPaymentTypeForForceOperation : Operation<IGetPaymentTypeForForceDto>
    {
        public override Task ExecuteAsync(IGetPaymentTypeForForceDto data)
        {
            // Force Allowed Only for Credit
            if (data.IsCardCreditCapable)
            {
                data.PaymentType = PaymentType.Credit;
            }
            else
            {
                Log.Debug("A force can only be used with credit capable card.", data);
                throw new PinPadException(PinPadErrorCode.CardNotSupported,"A force can only be used with credit capable card.");
            }

            // Every path through this method is synchronous, so a completed task is returned for
            // the asynchronous operation contract.
            return Task.FromResult(0);
        }
    }
}
