/*
 * Combines store-and-forward and host data for authorization payment type selection, redeclaring
 * PaymentType.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IGetPaymentTypeForAuthorizationDto : IStoreAndForwardDto, IHostDataDto, IRequestId
    {
        PaymentType PaymentType { get; set; }
    }
}
