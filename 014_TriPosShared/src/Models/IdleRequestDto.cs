/*
 * Identifies the lane and request for an idle command; it carries no other data.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    public class IdleRequestDto : ILaneIdentifier, IRequestId
    {
        public string AccountId { get; set; }
        public string AcceptorId { get; set; }
        public int LaneId { get; set; }
        public string RequestId { get; set; }
    }
}
