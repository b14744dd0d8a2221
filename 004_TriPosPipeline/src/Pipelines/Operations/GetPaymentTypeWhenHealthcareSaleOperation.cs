/*
 * Sets the payment type for a sale that may include healthcare amounts. The store-and-forward
 * service decides first. After that, a valid healthcare transaction is set to Credit. Anything
 * else goes to the injected general payment type operation. The checks for validity are internal
 * methods that read only the data object.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Services;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class GetPaymentTypeWhenHealthcareSaleOperation : Operation<IGetPaymentTypeWithHealthcareDto>
    {
        private readonly IStoreAndForwardService _storeAndForwardService;
        private readonly IOperation<IGetPaymentTypeDto> _getPaymentTypeOperation;

        public GetPaymentTypeWhenHealthcareSaleOperation(IStoreAndForwardService storeAndForwardService, IOperation<IGetPaymentTypeDto> paymentTypeOperation)
        {
            _storeAndForwardService = storeAndForwardService;
            _getPaymentTypeOperation = paymentTypeOperation;
        }

        public override async Task ExecuteAsync(IGetPaymentTypeWithHealthcareDto data)
        {
            var paymentType = _storeAndForwardService.GetStorePaymentType(data);
            if (!paymentType)
            {
                if (IsValidHealthcareTransaction(data))
                {
                    data.PaymentType = PaymentType.Credit;
                    return;
                }

                await _getPaymentTypeOperation.ExecuteAsync(data).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Valid only when all three hold: the lane supports healthcare, the request carries a
        /// nonzero healthcare total, and the card is healthcare capable. For example, support on,
        /// Total 25.00 and an FSA or HSA capable card give Credit. A Total of null or 0 falls
        /// through to the general operation.
        /// </summary>
        internal bool IsValidHealthcareTransaction(IGetPaymentTypeWithHealthcareDto data)
        {
            if (!ApplicationSupportsHealthcare(data))
            {
                return false;
            }

            if (RequestContainsHealthcareParams(data) && CardIsFsaHsa(data))
            {
                return true;
            }

            return false;
        }

        internal bool ApplicationSupportsHealthcare(IGetPaymentTypeWithHealthcareDto data)
        {
            return data.Lane.Config.Transaction.IsHealthcareSupported;
        }

        internal bool RequestContainsHealthcareParams(IGetPaymentTypeWithHealthcareDto data)
        {
            // Any nonzero Total counts, so a negative total also passes. An empty Healthcare
            // object or a null Total fails this check.
            return data.Healthcare != null && data.Healthcare.Total.HasValue && data.Healthcare.Total != 0;
        }

        internal bool CardIsFsaHsa(IGetPaymentTypeWithHealthcareDto data)
        {
            return data.IsCardHealthcareCapable;
        }
    }
}
