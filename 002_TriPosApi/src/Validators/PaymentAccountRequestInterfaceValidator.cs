/*
 * Validates any request that exposes IPaymentAccountRequest. The amount must be above zero, and
 * the payment account id must be neither of two reserved words and must have GUID format.
 */
using System;
using ServiceStack.FluentValidation;

using TriPos.Shared.Resources;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// Interfaces each PaymentAccount Request type to the base PaymentAccountRequestInterfaceValidator validator
    /// </summary>
    public class PaymentAccountRequestInterfaceValidator : AbstractValidator<IPaymentAccountRequest>
    {
        /// <summary>
        /// PaymentAccount Request Validator
        /// </summary>
        public PaymentAccountRequestInterfaceValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.TransactionAmount).Must(amount => amount > 0).WithMessage(ExceptionMessages.TransactionAmountRequired);

             // The first check rejects "completion" and "incremental" in any letter case,
             // reporting Missing transactionId. A null id compares as unequal, so it passes that
             // check. Because the cascade stops at the first failure, BeValidGuidFormat runs only
             // on ids that are not those words.
             RuleFor(request => request.PaymentAccountId).Must(paymentAccountId => string.Compare(paymentAccountId, "completion", StringComparison.InvariantCultureIgnoreCase) != 0 && string.Compare(paymentAccountId, "incremental", StringComparison.InvariantCultureIgnoreCase) != 0).WithMessage("Missing transactionId.").Must(ValidatorHelper.BeValidGuidFormat).WithMessage("Invalid/missing paymentAccountId.");
        }
    }
}
