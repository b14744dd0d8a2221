using ServiceStack.FluentValidation;
using TriPos.Shared.Configuration;

using TriPos.Api.ServiceModels;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// Represents a PaymentAccountAuthorization Validator
    /// </summary>
    public class PaymentAccountAuthorizationRequestValidator : CompositeValidator<PaymentAccountAuthorizationRequest>
    {
        /// <summary>
        /// Represents a PaymentAccountAuthorizationRequestValidator
        /// </summary>
        public PaymentAccountAuthorizationRequestValidator(IConfigFactory configFactory)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            // A lane id must be a positive number, so 0 is treated as missing.
            RuleFor(request => request.LaneId)
               .Must(laneId => laneId > 0)
               .WithMessage(ExceptionMessages.LaneIdRequired);

            //Validator for PaymentAccount Request interfaces
            RegisterInterfaceValidator<IPaymentAccountRequest>(new PaymentAccountRequestInterfaceValidator());
            // Healthcare figures are checked by their own validator, which reads the configuration
            // through the supplied factory to decide whether healthcare is supported at all.
            RuleFor(request => request.Healthcare).SetValidator(new HealthcareValidator(configFactory)); // passes if the object is null
        }
    }
}
