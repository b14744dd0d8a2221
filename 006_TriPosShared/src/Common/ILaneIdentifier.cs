using TriPos.Shared.Requests;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Provides safe way to uniquely identify a particular lane
    /// Intended to be used as a dictionary key.
    /// </summary>
    public interface ILaneIdentifier : IRequestId
    {
        /// <summary>
        /// Account ID returned by NSP.
        /// Defaults to empty string.
        /// </summary>
        string AccountId { get; }

        /// <summary>
        /// AcceptorId returned by NSP.
        /// Defaults to empty string.
        /// </summary>
        string AcceptorId { get; }

        /// <summary>
        /// LaneID returned by NSP.
        /// Defaults to -1.
        /// </summary>
        int LaneId { get; }
    }
}
