using TriPos.Api.ServiceModels;

namespace TriPos.Api.Common
{
    /// <summary>
    /// Lock and release are no-ops here, so cloud lanes are never locked.
    /// </summary>
    public class CloudLaneLocker : ILaneLocker
    {
        public void LockLane(ILaneLockingRequest laneLockingRequest)
        {
            
        }

        public void ReleaseLane(ILaneLockingRequest laneLockingRequest)
        {
            
        }
    }
}
