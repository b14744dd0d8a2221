/*
 * Validates a sale request. It first adds market-specific rules for lodging and auto-rental data,
 * then applies rules per section: tip options, healthcare, fleet and cashback. After that come the
 * transaction amount, estimated-amount indicator, allowed payment types, token type and gift-card
 * program. Most checks sit inside When blocks, so they run only when their field is present or a
 * market code or program type selects them. Nested sections go to child validators built here;
 * healthcare and fleet receive the injected config factory.
 */
using ServiceStack.FluentValidation;
using System;
using System.Linq;
using TriPos.Api.ServiceModels;
using TriPos.Shared;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Resources;
using PaymentType = TriPos.Api.ServiceModels.PaymentType;

namespace TriPos.Api.Validators
{
    public class SaleRequestValidator : AbstractValidator<SaleRequest>
    {
        public SaleRequestValidator(IConfigFactory configFactory)
        {
            // Stops each rule chain at its first failure; the gift-card chain below depends on
            // this.
            CascadeMode = CascadeMode.StopOnFirstFailure;

            // Adds the market-code rules before the section rules.
            SetLodgingValidator();
            SetAutoRentalValidators();

            When(request => request.Configuration.TipOptions != null, () =>
            {
                // The section passes in three cases. The first is when selections and other-option
                // are non-empty and their trimmed blankness matches that of type, e.g. selections
                // "10,15" with non-blank type and other values. The second is when type is
                // "Prompt" in any case. The third is when all three fields are null or empty.
                RuleFor(request => request.Configuration.TipOptions)
                    .Must(section =>
                    {
                        // Prompt works without other properties. Otherwise all values must be sent together, or none at all.
                        if (!string.IsNullOrEmpty(section.TipSelections)
                            && string.IsNullOrEmpty(section.TipSelections.Trim()) == string.IsNullOrEmpty(section.Type?.Trim())
                            && !string.IsNullOrEmpty(section.OtherOption)
                            && string.IsNullOrEmpty(section.TipSelections.Trim()) == string.IsNullOrEmpty(section.OtherOption.Trim()))
                        {
                            return true;
                        }

                        if (!string.IsNullOrEmpty(section.Type) && section.Type.Equals(TipType.Prompt.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            return true;
                        }

                        return string.IsNullOrEmpty(section.TipSelections) && string.IsNullOrEmpty(section.Type) && string.IsNullOrEmpty(section.OtherOption);
                    })
                    .WithMessage("If you send in a tipOptions section that contains at least one value, all values must be populated.");

                // Digit groups are separated by commas with optional single spaces, e.g. "5,
                // 10.5,20" matches but "10,,15" does not.
                When(request => !string.IsNullOrWhiteSpace(request.Configuration.TipOptions.TipSelections), () =>
                {
                    RuleFor(request => request.Configuration.TipOptions.TipSelections)
                    .Matches(@"^(\s?\d+(.\d+)?\s?,)*\s?\d+(.\d+)?\s?$")
                    .WithMessage("Selection values must be a comma-separated list of decimal numbers only.");
                });

                When(request => !string.IsNullOrWhiteSpace(request.Configuration.TipOptions.OtherOption), () =>
                {
                    RuleFor(request => request.Configuration.TipOptions.OtherOption)
                    .Must(val => Enum.TryParse(val, true, out TipOtherOption dummyOutputValue))
                    .WithMessage("Invalid value for 'other'. Please see the API documentation for possible values.");
                });

                When(request => !string.IsNullOrWhiteSpace(request.Configuration.TipOptions.Type), () =>
                {
                    RuleFor(request => request.Configuration.TipOptions.Type)
                    .Must(val => Enum.TryParse(val, true, out TipType dummyOutputValue))
                    .WithMessage("Invalid value for 'type'. Please see the API documentation for possible values.");
                });
            });

            // Healthcare and fleet sections are checked by their own validators using the shared
            // config factory.
            RuleFor(request => request.Healthcare)
                .SetValidator(new HealthcareValidator(configFactory));

            RuleFor(request => request.Fleet)
                .SetValidator(new FleetValidator(configFactory));

            // The null-conditional chain means a request without configuration or cashback options
            // skips this block.
            When(request => request.Configuration?.CashbackOptions?.ManualEntry != null || !string.IsNullOrWhiteSpace(request.Configuration?.CashbackOptions?.SelectionAmounts), () =>
            {
                RuleFor(request => request.Configuration.CashbackOptions)
                    .SetValidator(new CasbhackOptionsValidator());
            });

            // Attached to the whole request so that a missing amount reports under its own rule
            // name.
            RuleFor(request => request)
                .Must(val => val.TransactionAmount != null)
                .WithName("SaleRequestTransactionAmountException")
                .WithMessage(ExceptionMessages.MissingTransactionAmount);

            // Text that is not a number, such as "abc", fails validation like a negative amount.
            When(request => request.TransactionAmount != null, () =>
            {
                // Parsing uses the current culture; "12.50" passes and "-1" fails, while zero is
                // allowed.
                RuleFor(request => request.TransactionAmount)
                  .Must(x => decimal.TryParse(x, out decimal amount) && amount >= 0)
                  .WithMessage(ExceptionMessages.TransactionAmountRequired);
            });

            When(request => request.EstimatedAmountIndicator != null, () =>
            {
                // Accepts exactly one character, 0, 1 or 2.
                RuleFor(request => request.EstimatedAmountIndicator)
                  .Must(x => System.Text.RegularExpressions.Regex.IsMatch(x, @"^[0-2]$"))
                  .WithMessage(ExceptionMessages.EstimatedAmoutIndicatorRequired);
            });

            When(request => request.Configuration.AllowedPaymentTypes != null, () =>
            {
                // Accepts one entry that is Credit or Debit, or two entries that are Credit and
                // Debit, ignoring case. ["credit","DEBIT"] passes, while ["Credit","Credit"] and
                // an empty array fail.
                RuleFor(request => request.Configuration.AllowedPaymentTypes)
                   .Must(x => (x.Length == 1 && (x.Contains(PaymentType.Credit.ToString(), StringComparer.CurrentCultureIgnoreCase) ||
                                                 x.Contains(PaymentType.Debit.ToString(), StringComparer.CurrentCultureIgnoreCase))) ||
                              (x.Length == 2 && x.Contains(PaymentType.Credit.ToString(), StringComparer.CurrentCultureIgnoreCase) &&
                                                  x.Contains(PaymentType.Debit.ToString(), StringComparer.CurrentCultureIgnoreCase)))
                    .WithMessage(ExceptionMessages.InvalidAllowedPaymentTypes);
            });

            When(request => !string.IsNullOrWhiteSpace(request.GetTokenType), () =>
            {
                // Only OmniToken, in any case, is accepted.
                RuleFor(request => request.GetTokenType)
                    .Must(val => val.Equals(TransactionTokenType.OmniToken.ToString(), StringComparison.CurrentCultureIgnoreCase))
                    .WithMessage("Invalid value for 'GetToken'. Please see the API documentation for possible value(s).");
            });

            // Loyalty requires a program value; its format is checked by the next block.
            When(request => request.GiftProgramType == GiftProgramTypes.loyalty, () =>
            {
                RuleFor(request => request.GiftCardProgram)
                    .Must(val => !string.IsNullOrWhiteSpace(val))
                    .WithMessage(ExceptionMessages.InvalidValueGiftCardProgramLoyalty);
            });

            When(request => !string.IsNullOrWhiteSpace(request.GiftCardProgram), () =>
            {
                // The regex allows positive integers with leading zeros, e.g. "007". Because of
                // the cascade mode, int.Parse runs only after the match succeeds, and then the
                // parsed value must be a defined GiftCardProgram member.
                RuleFor(request => request.GiftCardProgram)
                    .Matches("^(0*[1-9][0-9]*)$")
                    .WithMessage(ExceptionMessages.InvalidValueGiftCardProgram)
                    .Must(val => Enum.IsDefined(typeof(GiftCardProgram), int.Parse(val)))
                    .WithMessage(ExceptionMessages.InvalidValueGiftCardProgram);
            });
        }

        private void SetLodgingValidator()
        {
            // These two When blocks have opposite conditions, so each request gets exactly one
            // lodging validator.
            When(request => request.Configuration.MarketCode != MarketCode.HotelLodging, () =>
            {
                RuleFor(request => request.Lodging)
                    .SetValidator(new NonHotelLodgingValidator<LodgingTransactionCompletion>());
            });


            When(request => request.Configuration.MarketCode == MarketCode.HotelLodging, () =>
            {
                RuleFor(request => request.Lodging)
                    .SetValidator(new LodgingTransactionCompletionValidator());
            });
        }

        private void SetAutoRentalValidators()
        {
            When(request => request.Configuration.MarketCode != MarketCode.AutoRental, () =>
            {
                RuleFor(request => request.AutoRental)
                    .SetValidator(new NonAutoRentalBasicValidator<AutoRental>());
            });

            // The auto-rental market requires the section to be present before the full
            // auto-rental validator runs; other markets use the basic validator.
            When(request => request.Configuration.MarketCode == MarketCode.AutoRental, () =>
            {
                RuleFor(request => request.AutoRental)
                    .NotNull()
                    .WithMessage("Duration is required and must be between 1 and 99 if MarketCode is set to AutoRental");

                RuleFor(request => request.AutoRental)
                    .SetValidator(new AutoRentalValidator<AutoRental>());
            });
        }
    }
}
