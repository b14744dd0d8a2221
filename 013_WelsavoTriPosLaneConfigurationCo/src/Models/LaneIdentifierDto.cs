/*
 * Identifies a lane by its lane id, account id and acceptor id, plus a request id. Every id except
 * LaneId is held as a string.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Models
{
    public class LaneIdentifierDto : ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// Leaves LaneId at 0 and the get-only ids null; only RequestId can be assigned later.
        /// </summary>
        public LaneIdentifierDto()
        {            
        }
        public LaneIdentifierDto(int laneId, string accountId, string acceptorId, string requestId)
        {
            LaneId = laneId;
            AccountId = accountId;
            AcceptorId = acceptorId;
            RequestId = requestId;          
        }

        public int LaneId { get; }

        public string AccountId { get; }

        public string AcceptorId { get; }

        /// <summary>
        /// The only settable property, so a caller can change the request id without rebuilding the
        /// identifier.
        /// </summary>
        public string RequestId { get; set; }
    }
}
