/*
 * Minimal synchronous process contract: Process takes no input and returns a TResponse.
 */
namespace TriPos.Pipeline.Processes.Transactions.Processes {
    public interface IProcess<TResponse> {
        TResponse Process();
    }
}
