/*
 * Checks that an auto rental block's Duration lies between 1 and 99; the token authorization
 * validator applies it when the market code is AutoRental.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class AutoRentalBasicValidator<T> : AbstractValidator<T> where T : AutoRentalBasic
    {
        public AutoRentalBasicValidator()
        {
            CascadeMode = CascadeMode.Continue;
            // A Duration of 0 or 100 fails, while 1 and 99 pass.
            When(autoRental => autoRental != null,
                () => RuleFor(autoRental => autoRental.Duration)
                .Must(duration => duration > 0 && duration <= 99)
                .WithMessage("auto rental duration is required and must be between 1 and 99 if MarketCode is set to AutoRental"));
        }
    }
}
