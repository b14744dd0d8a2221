using System;
using System.Threading;
using System.Threading.Tasks;

namespace TriPos.Shared.Collections
{
    /// <summary>
    /// Thread-safe queue that allows waiting for data to become available.
    /// </summary>
    public interface IAsyncQueue<T> : IDisposable
    {
        /// <summary>
        /// Number of items in the queue.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Adds an item to the queue.
        /// </summary>
        void Enqueue(T data);

        /// <summary>
        /// Tries to take an item from the queue.
        /// </summary>
        bool TryDequeue(out T data);

        /// <summary>
        /// Waits up to the given timeout for data to become available.
        /// </summary>
        Task<bool> HasDataAsync(int timeout_ms, CancellationToken cancellationToken);

        /// <summary>
        /// Indicates whether the queue holds data.
        /// </summary>
        bool HasData();

        /// <summary>
        /// Disposes this queue and returns a new empty one.
        /// </summary>
        IAsyncQueue<T> Clear();
    }
}
