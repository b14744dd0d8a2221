/*
 * Marks an EBT voucher transaction as an EBT payment. The lane configuration must have food stamp
 * support enabled, or a PinPadException with the generic Error code is thrown. The work is
 * synchronous, and an already completed task is returned.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class GetPaymentTypeForEbtVoucherOperation : Operation<IGetPaymentTypeForEbtVoucherDto>
    {
        public override Task ExecuteAsync(IGetPaymentTypeForEbtVoucherDto data)
        {
            if (!data.Lane.Config.Transaction.IsEbtFoodStampSupported)
            {
                Log.Error("Ebt voucher cannot be supported as isEbtFoodStampSupported flag is not enabled in configuration.",data);

                throw new PinPadException(PinPadErrorCode.Error,
                    "Ebt voucher cannot be supported as isEbtFoodStampSupported flag is not enabled in configuration.");
            }

            // The card is not inspected here. The only condition is the configuration flag checked
            // above.
            data.PaymentType = PaymentType.Ebt;

            return Task.FromResult(0);
        }
    }
}
