/*
 * Keeps one lock per lane in a dictionary that maps lane id to the holder's lock id, where
 * Guid.Empty means free. LockLaneAsync gives the request a fresh LaneLock and swaps its id in
 * atomically. ReleaseLaneAsync swaps back only when the request holds the current id. Each actual
 * change raises LaneLockChange.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;

namespace TriPos.Api.Common
{
    public class LaneLocker : ILaneLocker, ILaneLockNotifier
    {
        public event EventHandler<LaneLockChangeEventArgs> LaneLockChange;
        private readonly ConcurrentDictionary<int, Guid> lanes = new ConcurrentDictionary<int, Guid>();

        public Task LockLaneAsync(ILaneLockingRequest laneLockingRequest)
        {
            if (laneLockingRequest == null)
            {
                return Task.FromResult(true);
            }

            // GetOrAdd seeds an unseen lane as free, which the TryUpdate below needs because
            // TryUpdate fails on a missing key.
            if (IsLaneLocked(laneLockingRequest.LaneId))
            {
                throw new LaneException(string.Format("Lane {0} is currently in use.", laneLockingRequest.LaneId));
            }

            laneLockingRequest.LaneLock = new LaneLock();

            // If another caller took the lane between the check and here, the swap from Guid.Empty
            // fails and this caller gets the same error.
            if (!lanes.TryUpdate(laneLockingRequest.LaneId, laneLockingRequest.LaneLock.Id, Guid.Empty))
            {
                throw new LaneException(string.Format("Lane {0} is currently in use.", laneLockingRequest.LaneId));
            }

            LaneLockChange?.Invoke(this, new LaneLockChangeEventArgs(laneLockingRequest.LaneId, true));
            return Task.FromResult(true);
        }

        public Task ReleaseLaneAsync(ILaneLockingRequest laneLockingRequest)
        {
            if (laneLockingRequest == null)
            {
                return Task.FromResult(true);
            }

            // A request whose lock id no longer matches the stored one leaves the lane unchanged
            // and raises no event.
            if (lanes.TryUpdate(laneLockingRequest.LaneId, Guid.Empty, laneLockingRequest.LaneLock.Id))
            {
                LaneLockChange?.Invoke(this, new LaneLockChangeEventArgs(laneLockingRequest.LaneId, false));
            }
            return Task.FromResult(true);
        }

        private bool IsLaneLocked(int laneId)
        {
            return lanes.GetOrAdd(laneId, Guid.Empty) != Guid.Empty;
        }
    }
}
