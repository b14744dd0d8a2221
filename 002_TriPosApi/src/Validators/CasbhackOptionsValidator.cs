using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// Validates the cashback options of a sale: selection amounts as a comma-separated list of
    /// numbers, and a manual entry with a positive maximum and increment.
    /// </summary>
    public class CasbhackOptionsValidator : AbstractValidator<CashbackOptions>
    {
        public CasbhackOptionsValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            When(options => !string.IsNullOrWhiteSpace(options.SelectionAmounts), () =>
            {
                RuleFor(options => options.SelectionAmounts)
                    .Matches(@"^(\s?\d+(\.\d+)?\s?,)*\s?\d+(\.\d+)?\s?$")
                    .WithMessage("Cashback selection amounts must be a comma-separated list of decimal numbers only.");
            });

            When(options => options.ManualEntry != null, () =>
            {
                RuleFor(options => options.ManualEntry.MaximumAmount)
                    .Must(maximumAmount => maximumAmount > 0)
                    .WithMessage("Cashback manual entry maximumAmount must be greater than 0.");

                RuleFor(options => options.ManualEntry.AmountIncrement)
                    .Must(amountIncrement => amountIncrement > 0)
                    .WithMessage("Cashback manual entry amountIncrement must be greater than 0.");
            });
        }
    }
}
