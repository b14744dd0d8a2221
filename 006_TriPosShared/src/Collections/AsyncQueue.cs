/*
 * Pairs a concurrent queue with a manual-reset event that is set while items may be waiting, so
 * consumers can wait for data with a timeout instead of polling. Enqueue adds an item and sets the
 * event under one lock; TryDequeue takes an item and, under that same lock, resets the event once
 * the queue is empty. HasDataAsync waits on a pool thread for either the event or a token linked
 * to disposal, so Dispose releases any waiter. Clear disposes this instance and returns a new one,
 * which callers must use from then on.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace TriPos.Shared.Collections
{
    /// <inheritdoc />
    public class AsyncQueue<T> : IAsyncQueue<T>
    {
        private bool disposed;
        private readonly ConcurrentQueue<T> baseQueue;
        private readonly ManualResetEvent dataReadyEvent;
        private readonly CancellationTokenSource disposeTokenSource;
        /// <summary>
        /// Keeps an enqueue-and-set from interleaving with an empty-check-and-reset, which could
        /// otherwise leave the event unset while an item sits in the queue.
        /// </summary>
        private readonly object readyEventLock;

        /// <inheritdoc />
        public int Count => baseQueue.Count;

        /// <summary>
        /// Constructor
        /// </summary>
        public AsyncQueue() : this(new ConcurrentQueue<T>())
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="baseQueue">Concurrent queue of templates objects to use.</param>
        public AsyncQueue(ConcurrentQueue<T> baseQueue)
        {
            // The supplied queue is used as is, and the event starts unset even if it already
            // holds items, so HasDataAsync sees them only after the next Enqueue.
            this.baseQueue = baseQueue;
            this.dataReadyEvent = new ManualResetEvent(false);
            this.readyEventLock = new object();
            this.disposeTokenSource = new CancellationTokenSource();
        }

        /// <inheritdoc />
        public void Enqueue(T data)
        {
            if (disposed)
            {
                throw new ObjectDisposedException($"{nameof(AsyncQueue<T>)} has been disposed");
            }

            lock (readyEventLock)
            {
                baseQueue.Enqueue(data);
                dataReadyEvent.Set();
            }
        }

        /// <inheritdoc />
        public async Task<bool> HasDataAsync(int timeout_ms, CancellationToken cancellationToken)
        {
            if (disposed)
            {
                return false;
            }

            using (var linkedSource =
                CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, disposeTokenSource.Token))
            {
                try
                {
                    return await Task.Run(
                        () =>
                        {
                            var signalled = WaitHandle.WaitAny(
                                new WaitHandle[] { dataReadyEvent, linkedSource.Token.WaitHandle }, timeout_ms);
                            linkedSource.Token.ThrowIfCancellationRequested();
                            // Rechecks the queue because another consumer may have emptied it
                            // after the event was set.
                            return signalled == 0 && HasData();
                        },
                        linkedSource.Token);
                }
                catch (TaskCanceledException) when (disposeTokenSource.IsCancellationRequested)
                {
                    // Only cancellation caused by Dispose becomes false; a cancelled caller token
                    // still surfaces as TaskCanceledException.
                    return false;
                }
            }
        }

        /// <inheritdoc />
        public bool HasData()
        {
            return !baseQueue.IsEmpty;
        }

        /// <inheritdoc />
        public bool TryDequeue(out T data)
        {
            if (disposed)
            {
                throw new ObjectDisposedException($"{nameof(AsyncQueue<T>)} has been disposed");
            }

            // The dequeue runs outside the lock, and the reset below happens only when an item was
            // taken and the queue is now empty: with two items, the first call leaves the event
            // set and the second resets it.
            var ret = baseQueue.TryDequeue(out data);
            lock (readyEventLock)
            {
                if (ret && baseQueue.IsEmpty)
                {
                    dataReadyEvent.Reset();
                }
            }

            return ret;
        }

        /// <inheritdoc />
        public IAsyncQueue<T> Clear()
        {
            // Items still in this queue are not carried over, and later Enqueue or TryDequeue
            // calls on this instance throw ObjectDisposedException.
            Dispose(true);
            return new AsyncQueue<T>();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Internal Dispose method that follows the Dispose Pattern
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // The token is cancelled before the event is disposed, so a waiter is released
                // before the handle goes away.
                // Indicate to any blocking waits that the queue is being disposed, allowing for them to finish up
                disposeTokenSource.Cancel();
                dataReadyEvent.Dispose();
                disposeTokenSource.Dispose();
            }

            disposed = true;
        }
    }
}
