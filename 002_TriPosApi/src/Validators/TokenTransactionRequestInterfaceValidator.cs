/*
 * Validates any request that exposes ITokenTransactionRequest. It requires a positive amount, a
 * token id, a provider and a card logo, plus a vault id unless the provider is OmniToken. An
 * optional expiration month and year must be integers and must be given together. Separate RuleFor
 * rules can each add an error, while inside one chain the cascade stops at the first failed check.
 */
using ServiceStack;
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// Interfaces each Token Request type to the base TokenTransactionRequestInterfaceValidator validator
    /// </summary>
    public class TokenTransactionRequestInterfaceValidator : AbstractValidator<ITokenTransactionRequest>
    {
        /// <summary>
        /// Token Transaction Request Validator
        /// </summary>
        public TokenTransactionRequestInterfaceValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.TransactionAmount)
                .Must(amount => amount > 0)
                .WithMessage(ExceptionMessages.TransactionAmountRequired);

            RuleFor(request => request.TokenId)
                .NotEmpty()
                .WithMessage("Missing tokenId.");

            RuleFor(request => request.TokenProvider)
                .NotEmpty()
                .WithMessage("Missing or invalid tokenProvider.");

            RuleFor(request => request.CardLogo)
                .NotEmpty()
                .WithMessage("Missing or invalid cardLogo.");

            // The provider is compared by its ToString() text with OmniToken's, so every other
            // provider value requires vaultId.
            RuleFor(request => request.VaultId)
                .NotEmpty()
                .WithMessage("Missing vaultId.")
                .When(request => request.TokenProvider.ToString() != TransactionTokenType.OmniToken.ToString());

            // The trailing When skips the whole chain for a null or empty month. Because of the
            // cascade, int.Parse is reached only after IsInt has passed. For example, "13" passes
            // IsInt and the > 0 check but fails the <= 12 check.
            RuleFor(request => request.ExpirationMonth)
                .Must(month => month.IsInt())
                .WithMessage("expirationMonth must be an integer value.")
                .Must(month => int.Parse(month) > 0)
                .WithMessage("expirationMonth must be greater than 0.")
                .Must(month => int.Parse(month) <= 12)
                .WithMessage("expirationMonth must be less than or equal to 12.")
                .When(request => !string.IsNullOrEmpty(request.ExpirationMonth));

            // This rule and the one at the end make month and year all-or-nothing: a year without
            // a month gets the shared message.
            RuleFor(request => request.ExpirationMonth)
                .NotEmpty()
                .WithMessage("expirationMonth and expirationYear must both be present when supplying the expiration date.")
                .When(request => !string.IsNullOrEmpty(request.ExpirationYear));

            // Unlike the month, the year needs only to be a positive integer, so both "25" and
            // "2025" pass while "0" fails.
            RuleFor(request => request.ExpirationYear)
                .Must(year => year.IsInt())
                .WithMessage("expirationYear must be an integer value.")
                .Must(year => int.Parse(year) > 0)
                .WithMessage("expirationYear must be greater than 0.")
                .When(request => !string.IsNullOrEmpty(request.ExpirationYear));

            // This is the mirror case: a month given without a year fails with the same shared
            // message.
            RuleFor(request => request.ExpirationYear)
                .NotEmpty()
                .WithMessage("expirationMonth and expirationYear must both be present when supplying the expiration date.")
                .When(request => !string.IsNullOrEmpty(request.ExpirationMonth));
        }
    }
}
