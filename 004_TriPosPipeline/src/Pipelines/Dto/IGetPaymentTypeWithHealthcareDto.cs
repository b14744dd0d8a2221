/*
 * Merges payment type selection, store-and-forward and host data; Lane and PaymentType are
 * redeclared to unify members inherited from several bases.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IGetPaymentTypeWithHealthcareDto : IGetPaymentTypeDto, IRequestId, IStoreAndForwardDto, IHostDataDto
    {
        ILaneContext Lane { get; set; }
        PaymentType PaymentType { get; set; }
    }
}
