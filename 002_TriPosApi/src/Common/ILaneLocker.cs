/*
 * Locks a lane for a request and later releases it, both asynchronously.
 */
using System.Threading.Tasks;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Common
{
    public interface ILaneLocker
    {
        Task LockLaneAsync(ILaneLockingRequest laneLockingRequest);
        Task ReleaseLaneAsync(ILaneLockingRequest laneLockingRequest); 
    }
}
