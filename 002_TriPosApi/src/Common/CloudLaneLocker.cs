/*
 * Implements ILaneLocker without real locking: both lock and release ignore the request and
 * complete at once.
 */
using System.Threading.Tasks;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Common
{
    public class CloudLaneLocker : ILaneLocker
    {
        public Task LockLaneAsync(ILaneLockingRequest laneLockingRequest)
        {
            // An already-completed task, so awaiting callers never wait or see a failure.
            return Task.FromResult(true);
        }

        public Task ReleaseLaneAsync(ILaneLockingRequest laneLockingRequest)
        {
            return Task.FromResult(true);
        }
    }
}
