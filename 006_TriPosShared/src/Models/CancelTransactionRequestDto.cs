/*
 * Carries the account, acceptor, lane and request ids of a cancel request, with LaneId as the only
 * non-string field.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    public class CancelTransactionRequestDto : ILaneIdentifier, IRequestId
    {
        public string? AccountId { get; set; }

        public string? AcceptorId { get; set; }

        public int LaneId { get; set; }

        public string? RequestId { get; set; }
    }
}
