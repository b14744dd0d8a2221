/*
 * Validates a token sale. It requires a positive LaneId, checks the optional
 * EstimatedAmountIndicator, and registers an interface validator for ITokenTransactionRequest. It
 * also checks Healthcare through a HealthcareValidator built with the injected configuration
 * factory, and auto rental data with rules chosen by Configuration.MarketCode.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    public class TokenSaleRequestValidator : CompositeValidator<TokenSaleRequest>
    {
        public TokenSaleRequestValidator(IConfigFactory configFactory)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.LaneId)
                .Must(laneId => laneId > 0)
                .WithMessage(ExceptionMessages.LaneIdRequired);

            // Runs only for a non-null indicator, so an empty string still fails. Only a single
            // digit 0, 1 or 2 is accepted.
            When(request => request.EstimatedAmountIndicator != null, () =>
            {
                RuleFor(request => request.EstimatedAmountIndicator)
                    .Must(x => System.Text.RegularExpressions.Regex.IsMatch(x, "^[0-2]$"))
                    .WithMessage(ExceptionMessages.EstimatedAmoutIndicatorRequired);
            });

            RegisterInterfaceValidator<ITokenTransactionRequest>(new TokenTransactionRequestInterfaceValidator());

			RuleFor(request => request.Healthcare)
				.SetValidator(new HealthcareValidator(configFactory));

            SetAutoRentalValidators();
        }

        private void SetAutoRentalValidators()
        {
            // These two conditions are complementary, so exactly one auto rental rule set applies.
            // The AutoRental market uses the full AutoRental validator rather than the basic one.
            When(request => request.Configuration.MarketCode != MarketCode.AutoRental, () =>
            {
                RuleFor(request => request.AutoRental).SetValidator(new NonAutoRentalBasicValidator<AutoRental>());
            });

            When(request => request.Configuration.MarketCode == MarketCode.AutoRental, () =>
            {
                // Needed because a child validator is not run on a null AutoRental, which would
                // otherwise pass in this market.
                RuleFor(request => request.AutoRental)
                    .NotNull()
                    .WithMessage(
                        "Duration is required and must be between 1 and 99 if MarketCode is set to AutoRental");

                RuleFor(request => request.AutoRental).SetValidator(new AutoRentalValidator<AutoRental>());
            });
        }
    }
}
