/*
 * Asynchronous request processor for the case where card data is already at hand. The CardData is
 * passed beside the request, not inside it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Processes.Transactions.Processes {
    public interface IProcessCardDataSuppliedRequest<TRequest, TResponse> {
        Task<TResponse> ProcessRequestAsync(TRequest request, CardData cardData);
    }
}
