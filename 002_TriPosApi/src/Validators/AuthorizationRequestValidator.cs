/*
 * Validates an authorization request: the lodging and auto-rental sections, the healthcare
 * section, the transaction amount, the estimated-amount indicator and the token type. Lodging and
 * auto-rental use the same paired When pattern as the completion validator, picking a non-market
 * or a market validator from Configuration.MarketCode. The config factory given to the constructor
 * is only passed on to the healthcare validator.
 */
using ServiceStack.FluentValidation;
using System;
using System.Text.RegularExpressions;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    public class AuthorizationRequestValidator : AbstractValidator<AuthorizationRequest>
    {
        public AuthorizationRequestValidator(IConfigFactory configFactory)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            SetLodgingValidator();
            SetAutoRentalValidator();
            // Healthcare is checked whatever the market code is.
            RuleFor(request => request.Healthcare).SetValidator(new HealthcareValidator(configFactory));

            // The rule targets the whole request and takes its name from WithName, so a missing
            // amount is reported under that name rather than under the property's name.
            RuleFor(request => request).Must(val => val.TransactionAmount != null).WithName("AuthorizationRequestTransactionAmountException")
                .WithMessage(ExceptionMessages.MissingTransactionAmount);

            // The amount is parsed only when present, so a missing amount gives just the
            // missing-amount error. A value that cannot be read as a decimal fails
            // validation.
            When(request => request.TransactionAmount != null, () =>
            {
                // For example "12.50" passes, "-1" parses but fails the non-negative test, and
                // "abc" fails to parse; parsing follows the current culture.
                RuleFor(request => request.TransactionAmount).Must(x => decimal.TryParse(x, out decimal amount) && amount >= 0).WithMessage(ExceptionMessages.TransactionAmountRequired);
            });

            When(request => request.EstimatedAmountIndicator != null, () =>
            {
                // Only a single character 0, 1 or 2 matches, so "3", "01" and an empty string
                // fail; a null indicator is never checked.
                RuleFor(request => request.EstimatedAmountIndicator).Must(x => Regex.IsMatch(x, "^[0-2]$"))
                    .WithMessage(ExceptionMessages.EstimatedAmoutIndicatorRequired);
            });

            When(request => !string.IsNullOrWhiteSpace(request.GetTokenType), () =>
            {
                // A blank value skips this check; otherwise only "OmniToken" in any letter case,
                // such as "omnitoken", is accepted.
                RuleFor(request => request.GetTokenType).Must(val => val.Equals(nameof(TransactionTokenType.OmniToken), StringComparison.CurrentCultureIgnoreCase))
                    .WithMessage("Invalid value for 'GetToken'. Please see the API documentation for possible value(s).");
            });
        }

        private void SetLodgingValidator()
        {
            When(
                request => request.Configuration.MarketCode != MarketCode.HotelLodging,
                () =>
                {
                    RuleFor(request => request.Lodging).SetValidator(new NonHotelLodgingValidator<LodgingAuthorization>());
                });

            When(
                request => request.Configuration.MarketCode == MarketCode.HotelLodging,
                () =>
                {
                    RuleFor(request => request.Lodging).SetValidator(new LodgingAuthorizationValidator());
                });
        }

        private void SetAutoRentalValidator()
        {
            When(
                request => request.Configuration.MarketCode != MarketCode.AutoRental,
                () =>
                {
                    RuleFor(request => request.AutoRental).SetValidator(new NonAutoRentalBasicValidator<AutoRentalBasic>());
                });

            When(
                request => request.Configuration.MarketCode == MarketCode.AutoRental,
                () =>
                {
                    // Same as for the completion request, but the section is then checked with the
                    // basic auto-rental validator.
                    RuleFor(request => request.AutoRental).NotNull().WithMessage("Duration is required and must be between 1 and 99 if MarketCode is set to AutoRental");
                    RuleFor(request => request.AutoRental).SetValidator(new AutoRentalBasicValidator<AutoRentalBasic>());
                });
        }
    }
}
