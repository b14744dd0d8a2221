/*
 * Asynchronous request processor. TRequest is contravariant, so a handler for a base request type
 * also serves derived ones.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace TriPos.Pipeline.Processes.Transactions.Processes {
    public interface IProcessRequest<in TRequest, TResponse> {
        Task<TResponse> ProcessRequestAsync(TRequest request);
    }
}
