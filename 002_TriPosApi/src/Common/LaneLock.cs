using System;
using System.Threading;
using System.Threading.Tasks;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Common
{
    /// <summary>
    /// The lock a request holds on its lane; a new lock gets a new Id. LockAsync waits until no
    /// other holder of this lock has it, UnlockAsync lets the next one in.
    /// </summary>
    public class LaneLock : ILaneLock
    {
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        public Guid Id { get; } = Guid.NewGuid();

        public Task LockAsync(ILaneLockingRequest laneLockingRequest)
        {
            return semaphore.WaitAsync();
        }

        public Task UnlockAsync(ILaneLockingRequest laneLockingRequest)
        {
            semaphore.Release();
            return Task.FromResult(true);
        }
    }
}
