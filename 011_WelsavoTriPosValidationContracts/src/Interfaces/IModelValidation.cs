/*
 * Declares the self-validation contract that ModelValidation fulfils: each call returns whether
 * the model is valid plus the failure texts, or throws when throwExceptions is true and validation
 * fails. The caller arguments fill in automatically, so an exception can name the call site.
 */
using System.Runtime.CompilerServices;

using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using FluentValidation;

namespace Welsavo.TriPos.Validation.Contracts.Interfaces
{
    public interface IModelValidation
    {
        (bool Response, IList<string> Failures) Validate(
            bool throwExceptions = true,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int callerLine = 0);

        Task<(bool Response, IList<string> Failures)> ValidateAsync(
            bool throwExceptions = true,
            CancellationToken cancellationToken = default,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int callerLine = 0);
    }
}
