/*
 * Validates an incremental authorization request. Lodging and auto rental data are checked against
 * rules picked by Configuration.MarketCode, then the optional GetTokenType and
 * EstimatedAmountIndicator fields. Hotel lodging requests use the full lodging validator and auto
 * rental requests use the basic auto rental validator, while other markets get the non-market
 * variants. Each market pair of When blocks is complementary, so one rule of each pair applies.
 */
using ServiceStack;
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    public class IncrementalAuthorizationRequestValidator : AbstractValidator<IncrementalAuthorizationRequest>
    {
        public IncrementalAuthorizationRequestValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            SetLodgingValidator();
            SetAutoRentalValidator();

            // A blank or missing token type is skipped. Otherwise it must equal the enum name
            // OmniToken, ignoring case, so "omnitoken" passes and "Token" fails.
            When(request => !string.IsNullOrWhiteSpace(request.GetTokenType),
                () =>
                {
                    RuleFor(request => request.GetTokenType)
                        .Must(val => val.EqualsIgnoreCase(TransactionTokenType.OmniToken.ToString()))
                        .WithMessage("Invalid value for 'GetToken'. Please see the API documentation for possible value(s).");
                });

			// Only null skips this check, so an empty string is still validated and fails. The
			// pattern accepts exactly one digit: 0, 1 or 2.
			When(request => request.EstimatedAmountIndicator != null, () =>
			{
				RuleFor(request => request.EstimatedAmountIndicator)
					.Must(x => System.Text.RegularExpressions.Regex.IsMatch(x, "^[0-2]$"))
					.WithMessage(ExceptionMessages.EstimatedAmoutIndicatorRequired);
			});
		}

        private void SetLodgingValidator()
        {
            When(request => request.Configuration.MarketCode != MarketCode.HotelLodging, () =>
            {
                RuleFor(request => request.Lodging).SetValidator(new NonHotelLodgingValidator<LodgingIncrementalAuthorization>());
            });

            When(request => request.Configuration.MarketCode == MarketCode.HotelLodging, () =>
            {
                RuleFor(request => request.Lodging).SetValidator(new LodgingValidator<LodgingIncrementalAuthorization>());
            });
        }

        private void SetAutoRentalValidator()
        {
            When(request => request.Configuration.MarketCode != MarketCode.AutoRental, () =>
            {
                RuleFor(request => request.AutoRental).SetValidator(new NonAutoRentalBasicValidator<AutoRentalBasic>());
            });

            When(request => request.Configuration.MarketCode == MarketCode.AutoRental, () =>
            {
                // Child validators are skipped for null properties, so this check is what makes
                // AutoRental required when the market is AutoRental.
                RuleFor(request => request.AutoRental)
                    .NotNull()
                    .WithMessage(
                        "Duration is required and must be between 1 and 99 if MarketCode is set to AutoRental");

                RuleFor(request => request.AutoRental).SetValidator(new AutoRentalBasicValidator<AutoRentalBasic>());
            });
        }
    }
}
