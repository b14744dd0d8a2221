/*
 * Validates a force credit request: market-dependent lodging and auto rental data, then a required
 * TransactionAmount that must parse as a non-negative decimal. Each pair of When blocks is
 * complementary, so exactly one lodging rule and one auto rental rule apply to a request. The
 * choice is made by Configuration.MarketCode, which must therefore be set before validation.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    public class ForceCreditRequestValidator : AbstractValidator<ForceCreditRequest>
    {
        public ForceCreditRequestValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            SetLodgingValidator();
            SetAutoRentalValidators();
            // The null check runs on the whole request so it reports under its own name and
            // message. The parse check below is guarded by the null test, so a missing amount
            // produces only this error.
            RuleFor(request => request)
                .Must(val => val.TransactionAmount != null)
                .WithName("ForceCreditRequestTransactionAmountException").WithMessage(
                    ExceptionMessages.MissingTransactionAmount);

            When(request => request.TransactionAmount != null, () =>
            {
                // Parsing uses decimal.TryParse with the current culture, so "0" and "12.50" pass
                // while "-1" and "abc" fail.
                RuleFor(request => request.TransactionAmount)
                    .Must(x => decimal.TryParse(x, out decimal amount) && amount >= 0)
                    .WithMessage(ExceptionMessages.TransactionAmountRequired);
            });
        }

        private void SetLodgingValidator()
        {
            When(request => request.Configuration.MarketCode != MarketCode.HotelLodging, () =>
            {
                RuleFor(request => request.Lodging).SetValidator(new NonHotelLodgingValidator<LodgingTransactionCompletion>());
            });

            When(request => request.Configuration.MarketCode == MarketCode.HotelLodging, () =>
            {
                RuleFor(request => request.Lodging).SetValidator(new LodgingTransactionCompletionValidator());
            });
        }

        private void SetAutoRentalValidators()
        {
            When(request => request.Configuration.MarketCode != MarketCode.AutoRental, () =>
            {
                RuleFor(request => request.AutoRental).SetValidator(new NonAutoRentalBasicValidator<AutoRental>());
            });

            When(request => request.Configuration.MarketCode == MarketCode.AutoRental, () =>
            {
                // A child validator is not run when its property is null, so this NotNull check is
                // what makes AutoRental required in this market.
                RuleFor(request => request.AutoRental)
                    .NotNull()
                    .WithMessage(
                        "Duration is required and must be between 1 and 99 if MarketCode is set to AutoRental");

                RuleFor(request => request.AutoRental).SetValidator(new AutoRentalValidator<AutoRental>());
            });
        }
    }
}
