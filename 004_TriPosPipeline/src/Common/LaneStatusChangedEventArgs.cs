/*
 * Immutable event data reporting that the lane with the given integer id changed to a new
 * LaneStatus.
 */
using System;

namespace TriPos.Pipeline.Common
{
    public class LaneStatusChangedEventArgs : EventArgs
    {
        public LaneStatusChangedEventArgs(int laneId, LaneStatus laneStatus)
        {
            LaneId = laneId;
            LaneStatus = laneStatus;
        }

        public int LaneId { get; }
        public LaneStatus LaneStatus { get; }
    }
}
