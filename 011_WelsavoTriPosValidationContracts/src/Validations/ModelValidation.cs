/*
 * Lets a model validate itself with any number of FluentValidation validators held in a list, one
 * of them tracked as the default so it can be swapped or removed. A Validate or ValidateAsync call
 * resets the shared failure flag and message list, then runs every validator in list order against
 * this instance. ExecuteValidation or ExecuteValidationAsync sets the flag and appends messages,
 * after which the call either throws ModelValidationException or returns the result. Because that
 * state lives on the instance, concurrent validations of the same model share one flag and one
 * list.
 */
using Welsavo.TriPos.Validation.Contracts.Exceptions;
using Welsavo.TriPos.Validation.Contracts.Interfaces;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Welsavo.TriPos.Validation.Contracts.Validations
{
    /// <summary>
    /// Base for models that validate themselves: each registered FluentValidation validator is run
    /// against this instance, and each run reports its own failures.
    /// </summary>
    public class ModelValidation : IModelValidation
    {
        /// <summary>
        /// Kept apart from the list so RemoveDefaultValidator and SetDefaultValidator can find it;
        /// removing it from the list does not clear this field.
        /// </summary>
        private IValidator _defaultValidator;
        /// <summary>
        /// Set once any validator fails; reset when a run starts, so a model that has since become
        /// valid is reported valid.
        /// </summary>
        private bool _isFailure;
        /// <summary>
        /// Cleared when a run starts, then filled with that run's messages; the same list instance
        /// is returned to callers.
        /// </summary>
        private readonly List<string> _failureList = new();
        /// <summary>
        /// Validators run in insertion order. Duplicates are allowed, and each copy runs and adds
        /// its messages again.
        /// </summary>
        private readonly IList<IValidator> _validatorList = new List<IValidator>();

        public ModelValidation(IValidator validator)
        {
            // A null validator leaves the list empty, so Validate reports success until a
            // validator is added.
            if (validator == null) return;

            _defaultValidator = validator;
            _validatorList.Add(validator);
        }

        public void AddValidator(IValidator validator)
        {
            _validatorList.Add(validator);
        }

        public void RemoveValidator(IValidator validator)
        {
            // List.Remove takes out only the first equal entry, so a validator added twice stays
            // in the list once.
            _validatorList.Remove(validator);
        }

        public void RemoveDefaultValidator()
        {
            _validatorList.Remove(_defaultValidator);
        }

        /// <summary>
        /// The new validator replaces the default, so RemoveDefaultValidator afterwards removes this
        /// one.
        /// </summary>
        public void SetDefaultValidator(IValidator validator)
        {
            // Removing and re-adding moves the new default to the end of the list, so it runs
            // after the others.
            _validatorList.Remove(_defaultValidator);
            _validatorList.Add(validator);
            _defaultValidator = validator;
        }

        public (bool Response, IList<string> Failures) Validate( 
            bool throwExceptions = true,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int callerLine = 0)
        {
            if (_validatorList.Count == 0)
            {
                // This early return skips the reset, so the returned list still holds whatever an
                // earlier run left in it while Response is true.
                return (Response: true, Failures: _failureList);
            }

            _isFailure = false;
            _failureList.Clear();

            foreach (var validator in _validatorList)
            {
                ExecuteValidation(validator);
            }

            if (_isFailure && throwExceptions)
            {
                // The exception copies the messages into its own list and appends the caller
                // entry, so the file, member and line given here become its last message.
                throw new ModelValidationException(_failureList, callerFilePath, callerName, callerLine);
            }

            return (Response: _isFailure == false, Failures: _failureList);
        }

        public (bool Response, IList<string> Failures) Validate(
            IValidator validator,
            bool throwExceptions = true,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int callerLine = 0)
        {
            // The validator stays in the list after the call, so calling this twice with the same
            // validator runs it twice and doubles its messages.
            AddValidator(validator);
            return Validate(throwExceptions, callerFilePath, callerName, callerLine);
        }

        public async Task<(bool Response, IList<string> Failures)> ValidateAsync(
            bool throwExceptions = true,
            CancellationToken cancellationToken = default,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int callerLine = 0)
        {
            if (_validatorList.Count == 0)
            {
                return (Response: true, Failures: _failureList);
            }

            _isFailure = false;
            _failureList.Clear();

            foreach (var validator in _validatorList)
            {
                // Cancellation throws OperationCanceledException, since the model has not been
                // fully validated.
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                // Validators are awaited one after another, not in parallel, so messages appear in
                // list order.
                await ExecuteValidationAsync(validator, cancellationToken).ConfigureAwait(false);
            }

            if (_isFailure && throwExceptions)
            {
                throw new ModelValidationException(_failureList, callerFilePath, callerName, callerLine);
            }

            return (Response: _isFailure == false, Failures: _failureList);
        }

        public Task<(bool Response, IList<string> Failures)> ValidateAsync(
            IValidator validator,
            bool throwExceptions = true,
            CancellationToken cancellationToken = default,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int callerLine = 0)
        {
            AddValidator(validator);
            return ValidateAsync(throwExceptions, cancellationToken, callerFilePath, callerName, callerLine);
        }

        protected void ExecuteValidation(IValidator validator)
        {
            // The validator receives this instance wrapped in a non-generic context, so the list
            // can hold any IValidator.
            var validationResults = validator.Validate(new ValidationContext<object>(this));

            if (validationResults.IsValid)
            {
                return;
            }

            _isFailure = true;

            // The failure flag is already set, so a failing result without an error list still
            // makes the run fail, just with no message.
            if (validationResults.Errors == null)
            {
                return;
            }

            // Only each error's message text is kept; property names and other details of the
            // result are dropped.
            _failureList.AddRange(validationResults.Errors.Select(error => error.ErrorMessage).ToList());
        }

        protected async Task ExecuteValidationAsync(IValidator validator, CancellationToken cancellationToken = default)
        {
            var validationResults = await validator.ValidateAsync(new ValidationContext<object>(this), cancellationToken).ConfigureAwait(false);

            if (validationResults.IsValid)
            {
                return;
            }

            _isFailure = true;

            if (validationResults.Errors == null)
            {
                return;
            }

            _failureList.AddRange(validationResults.Errors.Select(error => error.ErrorMessage).ToList());
        }
    }
}
