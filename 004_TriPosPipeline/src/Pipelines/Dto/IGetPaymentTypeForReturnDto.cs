/*
 * Carries only a settable payment type for returns, plus the request id.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public interface IGetPaymentTypeForReturnDto : IRequestId
	{
		PaymentType PaymentType { get; set; }
	}
}
