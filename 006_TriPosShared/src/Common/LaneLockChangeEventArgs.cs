using System;

#pragma warning disable 1591

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Arguments for lane lock change event.
    /// </summary>
    public class LaneLockChangeEventArgs : EventArgs
    {
        /// <summary />
        public LaneLockChangeEventArgs(int laneId, bool locked)
        {
            // LaneId and Locked are fixed at construction, so handlers see a snapshot that never
            // changes.
            LaneId = laneId;
            Locked = locked;
        }

        /// <summary />
        public int LaneId { get; }

        /// <summary />
        public bool Locked { get; }
    }
}
