/*
 * A disposable queue contract. Items are added with Enqueue and taken with TryDequeue, and callers
 * can wait for data with a timeout and cancellation. Clear returns a queue.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TriPos.Shared.Collections
{
    public interface IAsyncQueue<T> : IDisposable
    {
        int Count { get; }

        void Enqueue(T data);
        bool TryDequeue(out T data);

        Task<bool> HasDataAsync(int timeout_ms, CancellationToken cancellationToken);
        bool HasData();

        IAsyncQueue<T> Clear();
    }
}
