/*
 * Checks an authorization completion request by letting its configured market code choose the
 * validator for the lodging section and for the auto-rental section. Each section has two When
 * blocks with opposite MarketCode conditions, so exactly one validator of each pair applies to any
 * request. The constructor only registers these rules; they are evaluated each time a request is
 * validated.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class AuthorizationCompletionRequestValidator : AbstractValidator<AuthorizationCompletionRequest>
    {
        public AuthorizationCompletionRequestValidator()
        {
            // Each rule chain stops at its first failing check instead of collecting further
            // errors for that property.
            CascadeMode = CascadeMode.StopOnFirstFailure;
            SetLodgingValidator();
            SetAutoRentalValidators();
        }

        private void SetLodgingValidator()
        {
            When(
                request => request.Configuration.MarketCode != MarketCode.HotelLodging,
                () =>
                {
                    RuleFor(request => request.Lodging).SetValidator(new NonHotelLodgingValidator<LodgingTransactionCompletion>());
                });

            When(
                request => request.Configuration.MarketCode == MarketCode.HotelLodging,
                () =>
                {
                    RuleFor(request => request.Lodging).SetValidator(new LodgingTransactionCompletionValidator());
                });
        }

        private void SetAutoRentalValidators()
        {
            When(
                request => request.Configuration.MarketCode != MarketCode.AutoRental,
                () =>
                {
                    RuleFor(request => request.AutoRental).SetValidator(new NonAutoRentalBasicValidator<AutoRental>());
                });

            When(
                request => request.Configuration.MarketCode == MarketCode.AutoRental,
                () =>
                {
                    // Under the AutoRental market, a missing AutoRental section is reported with
                    // this duration message; the next rule then checks the section's contents.
                    RuleFor(request => request.AutoRental).NotNull().WithMessage("Duration is required and must be between 1 and 99 if MarketCode is set to AutoRental");
                    RuleFor(request => request.AutoRental).SetValidator(new AutoRentalValidator<AutoRental>());
                });
        }
    }
}
