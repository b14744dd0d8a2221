using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// This is the DTO validator for a lodging charge
    /// </summary>
    /// <typeparam name="T">The type of lodging object</typeparam>
    public class LodgingValidator<T> : AbstractValidator<T> where T : Lodging
    {
        /// <summary>
        /// Constructor to build the validator
        /// </summary>
        public LodgingValidator()
        {
            // Shared by the lodging request validators, which add their own rules after this base
            // constructor runs. A null lodging object skips all rules.
            CascadeMode = CascadeMode.StopOnFirstFailure;
            When(
                lodging => lodging != null, () =>
                {
                    // A stay of 0 nights or a negative duration is rejected.
                    RuleFor(lodging => lodging.Duration)
                        .Must(duration => duration > 0)
                        .WithMessage("Duration must be greater than 0");
                });
        }
    }
}
