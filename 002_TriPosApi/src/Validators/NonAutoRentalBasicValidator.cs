/*
 * Rejects any non-null auto rental block and reports it under the name AutoRental; the token
 * authorization validator uses it whenever the market code is not AutoRental.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class NonAutoRentalBasicValidator<T> : AbstractValidator<T> where T : AutoRentalBasic
    {
        public NonAutoRentalBasicValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            RuleFor(autoRental => autoRental)
                .Must(autoRental => autoRental == null)
                .WithName("AutoRental")
                .WithMessage("If the marketCode is not AutoRental, triPOS rejects a request with auto rental parameters");
        }
    }
}
