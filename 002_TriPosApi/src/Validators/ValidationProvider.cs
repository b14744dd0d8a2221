using Funq;
using ServiceStack.FluentValidation;
using ServiceStack.FluentValidation.Results;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// Finds the registered validator for a type in the Funq container and runs it.
    /// </summary>
    public class ValidationProvider : IValidationProvider
    {
        private readonly Container container;

        public ValidationProvider(Container container)
        {
            this.container = container;
        }

        public ValidationResult Validate<T>(T instance)
        {
            // TryResolve returns null when no validator is registered for T; the result is then null.
            var validator = container.TryResolve<IValidator<T>>();
            return validator?.Validate(instance);
        }
    }
}
