using ServiceStack.FluentValidation;
using FV = global::FluentValidation;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// A request validator that also applies the rules of validators written for interfaces the
    /// request implements, so shared rules are written once.
    /// </summary>
    public abstract class CompositeValidator<T> : AbstractValidator<T>
    {
        /// <summary>
        /// Adds the interface validator's rules to this validator; T must implement TInterface.
        /// </summary>
        protected void RegisterInterfaceValidator<TInterface>(IValidator<TInterface> validator)
        {
            Include((FV.IValidator<T>)validator);
        }
    }
}
