/*
 * Sets the payment type for an authorization. The store-and-forward service decides first. When it
 * returns false, the card must be credit capable and is set to Credit; any other card is rejected
 * with CardNotSupported. The data object is changed in place, and the returned task is already
 * complete.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Services;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class GetPaymentTypeForAuthorizationOperation : Operation<IGetPaymentTypeForAuthorizationDto>
    {
        private readonly IStoreAndForwardService storeAndForwardService;

        public GetPaymentTypeForAuthorizationOperation(IStoreAndForwardService storeAndForwardService)
        {
            this.storeAndForwardService = storeAndForwardService;
        }

        public override Task ExecuteAsync(IGetPaymentTypeForAuthorizationDto data)
        {
            var paymentType = storeAndForwardService.GetStorePaymentType(data);
            // A true result from the store-and-forward service skips the card checks entirely, and
            // PaymentType is left as that service left it.
            if (!paymentType)
            {
                if (data.IsCardCreditCapable)
                {
                    data.PaymentType = PaymentType.Credit;
                }
                else
                {
                    Log.Debug("An authorization may only be used with credit capable cards.", data);
                    throw new PinPadException(PinPadErrorCode.CardNotSupported, "An authorization may only be used with credit capable cards.");
                }
            }

            return Task.FromResult(0);
        }
    }
}
