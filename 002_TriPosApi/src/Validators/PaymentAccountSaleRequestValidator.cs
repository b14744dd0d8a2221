/*
 * Validates a payment account sale. LaneId must be positive, and
 * PaymentAccountRequestInterfaceValidator is registered for the IPaymentAccountRequest interface.
 * Healthcare is checked by a HealthcareValidator built with the injected configuration factory.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    public class PaymentAccountSaleRequestValidator : CompositeValidator<PaymentAccountSaleRequest>
    {
        public PaymentAccountSaleRequestValidator(IConfigFactory configFactory)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.LaneId)
                .Must(laneId => laneId > 0)
                .WithMessage(ExceptionMessages.LaneIdRequired);

            RegisterInterfaceValidator<IPaymentAccountRequest>(new PaymentAccountRequestInterfaceValidator());

            RuleFor(request => request.Healthcare)
                .SetValidator(new HealthcareValidator(configFactory));
        }
    }
}
