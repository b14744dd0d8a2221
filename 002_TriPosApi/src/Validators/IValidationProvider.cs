/*
 * Validates any object and returns a FluentValidation result holding its errors.
 */
using ServiceStack.FluentValidation.Results;

namespace TriPos.Api.Validators
{
    public interface IValidationProvider
    {
        ValidationResult Validate<T>(T instance);
    }
}
