using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// The validator PaymentAccountService.Delete resolves: the payment account id from the path must be a GUID.
    /// </summary>
    public class DeletePaymentAccountRequestValidator : AbstractValidator<DeletePaymentAccountRequest>
    {
        public DeletePaymentAccountRequestValidator()
        {
            RuleFor(request => request.PaymentAccountId)
                .Must(ValidatorHelper.BeValidGuidFormat)
                .WithMessage("Invalid/missing paymentAccountId.");
        }
    }
}
