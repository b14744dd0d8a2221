/*
 * Applies only to a non-null healthcare object whose HasValue() is true. It rejects the object
 * when healthcare support is off in the master configuration, and otherwise checks it with
 * AllHealthcareFieldsPositive, HealthcareFieldsExceedLimit and HealthCareFieldsSumExceedTotal.
 */
using ServiceStack.FluentValidation;
using TriPos.Shared.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// Represents a Healthcare Validator
    /// </summary>
    public class HealthcareValidator : AbstractValidator<Healthcare>
    {
        /// <summary>
        /// Represents a Healthcare Validator func
        /// </summary>
        public HealthcareValidator(IConfigFactory configFactory)
        {
            // The cascade setting stops each rule's chain at its first failed check. The four
            // RuleFor rules below are separate, so one request can report several of these errors.
            CascadeMode = CascadeMode.StopOnFirstFailure;
            // The flag is copied into a local once, when the validator is built. This instance
            // therefore keeps the value it had at construction.
            bool isHealthcareSupported = configFactory.GetMasterConfig().Transaction.IsHealthcareSupported;
            When(
                healthcare => healthcare != null && healthcare.HasValue(), () =>
                {
                    RuleFor(healthcare => healthcare).Must(healthcare => isHealthcareSupported).WithName("HealthcareNotSupported")
                        .WithMessage(ExceptionMessages.HealthcareNotSupported);

                    RuleFor(healthcare => healthcare).Must(val => val.AllHealthcareFieldsPositive()).WithName("HealthcareFieldsPositive").WithMessage(ExceptionMessages.NegativeValueException);

                    RuleFor(healthcare => healthcare).Must(val => !val.HealthcareFieldsExceedLimit()).WithName("HealthcareFieldsCountExceedException").WithMessage(ExceptionMessages.HealthcareFieldsCountExceedException);

                    RuleFor(healthcare => healthcare).Must(val => !val.HealthCareFieldsSumExceedTotal()).WithName("HealthcareFieldsSumExceedTotalException").WithMessage(ExceptionMessages.HealthcareFieldsSumExceedTotalException);
                });
        }
    }
}
