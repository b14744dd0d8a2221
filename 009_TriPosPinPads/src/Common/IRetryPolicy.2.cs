/*
 * Runs a handler under a retry policy; the generic form returns a sequence of results, the other a
 * bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TriPos.PinPads.Common
{
    public interface IRetryPolicy
    {
        Task<IEnumerable<T>> ExecuteAsync<T>(Func<Task<T>> retryHandler);
        Task<bool> ExecuteAsync(Func<Task> retryHandler);
    }
}
