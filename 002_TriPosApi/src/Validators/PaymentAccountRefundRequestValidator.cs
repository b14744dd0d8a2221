/*
 * Validates a payment account refund: LaneId must be positive, and the registered interface
 * validator checks the request's IPaymentAccountRequest members.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    public class PaymentAccountRefundRequestValidator : CompositeValidator<PaymentAccountRefundRequest>
    {
        public PaymentAccountRefundRequestValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            // Unlike the display and receipt validators, this one does not look the lane up in
            // configuration.
            RuleFor(request => request.LaneId).Must(laneId => laneId > 0).WithMessage(ExceptionMessages.LaneIdRequired);
            RegisterInterfaceValidator<IPaymentAccountRequest>(new PaymentAccountRequestInterfaceValidator());
        }
    }
}
