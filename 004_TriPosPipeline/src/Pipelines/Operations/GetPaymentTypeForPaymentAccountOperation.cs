/*
 * Allows a payment account to be created only from a credit capable card, and then records Credit
 * as its payment type. Unlike the authorization operation, it does not consult store-and-forward
 * first. A card that is not credit capable is rejected before any value is set.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class GetPaymentTypeForPaymentAccountOperation : Operation<IGetPaymentTypeForPaymentAccountDto>
    {
        public override Task ExecuteAsync(IGetPaymentTypeForPaymentAccountDto data)
        {
            if (!data.IsCardCreditCapable)
            {
                Log.Debug("A payment account can only be created with credit capable cards.", data);

                throw new PinPadException(
                    PinPadErrorCode.CardNotSupported,
                    "A payment account can only be created with credit capable cards.");
            }

            data.PaymentType = PaymentType.Credit;

            return Task.FromResult(0);
        }
    }
}
