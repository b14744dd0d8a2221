/*
 * A lock identified by a Guid, acquired and released asynchronously for a lane-locking request.
 */
using System;
using System.Threading.Tasks;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Common
{
    public interface ILaneLock
    {
        Guid Id { get; }
        Task LockAsync(ILaneLockingRequest laneLockingRequest);
        Task UnlockAsync(ILaneLockingRequest laneLockingRequest);
    }
}
