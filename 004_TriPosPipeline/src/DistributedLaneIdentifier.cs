/*
 * Carries a lane number with account, acceptor and request identifiers. It is built either with
 * only the lane set, or with the identifiers copied from another ILaneIdentifier while its lane
 * number is replaced.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline
{
    public class DistributedLaneIdentifier : ILaneIdentifier, IRequestId
    {
        public DistributedLaneIdentifier(int laneId)
        {
            this.LaneId = laneId;
        }

        /// <summary>
        /// laneIdentifier must be non-null, since its properties are read directly; its own LaneId
        /// is ignored in favour of laneId.
        /// </summary>
        public DistributedLaneIdentifier(int laneId, ILaneIdentifier laneIdentifier)
        {
            this.LaneId = laneId;
            this.AccountId = laneIdentifier.AccountId;
            this.AcceptorId = laneIdentifier.AcceptorId;
            this.RequestId = laneIdentifier.RequestId;
        }

        public string AccountId { get; }

        public string AcceptorId { get; }

        public int LaneId { get; }

        public string RequestId { get; set; }
    }
}
