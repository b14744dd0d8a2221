using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Common
{
    /// <summary>
    /// This lane identifier is required by EDC,since the Lane ID can change from request to request.
    /// </summary>
    public class TempLaneIdentifier : ILaneIdentifier, IRequestId
    {
        public TempLaneIdentifier(int laneId)
        {
            LaneId = laneId;
        }

        public TempLaneIdentifier(int laneId, string accountId, string acceptorId, string requestId)
        {
            LaneId = laneId;
            AccountId = accountId;
            AcceptorId = acceptorId;
            RequestId = requestId;
        }

        public string AccountId { get; }
        public string AcceptorId { get; }
        public int LaneId { get; }
        public string RequestId { get; set; }
    }
}
