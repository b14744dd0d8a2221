/*
 * Runs an async operation with retries, returning its results or whether it succeeded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TriPos.PinPads.Common
{
    internal interface IRetryPolicy
    {
        Task<IEnumerable<T>> ExecuteAsync<T>(Func<Task<T>> retryHandler);

        Task<bool> ExecuteAsync(Func<Task> retryHandler);
    }
}
