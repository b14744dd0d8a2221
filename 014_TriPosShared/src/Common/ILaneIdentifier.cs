/*
 * Identifies a lane by account, acceptor and lane number, plus a request id.
 */
using TriPos.Shared.Requests;

namespace TriPos.Shared.Common
{
    public interface ILaneIdentifier : IRequestId
    {
        string AccountId { get; }
        string AcceptorId { get; }
        int LaneId { get; }
    }
}
