using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Has the same identifier members as CardRequestDto, but here they have public setters and are
    /// not virtual.
    /// </summary>
    public class IdleRequestDto: ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// Account ID - is set by the terminal based on its first physical step.
        /// </summary>
        public string AccountId { get; set; }

        /// <summary>
        /// Acceptor ID - is configured on the terminal as part of its hardware configuration and cannot be changed by a host.
        /// </summary>
        public string AcceptorId { get; set; }

        /// <summary>
        /// Lane ID - Configured host side (when using a Unique lane ID) or computed by an LMR (when using a normal lane ID - each lane corresponding to a given workstation.
        /// <para>
        /// When Unique Lane ID is used, it is configured host-side in the legacy account management system of TPCR (server address required in the terminal's configuration).
        /// </para>
        /// </summary>
        public int LaneId { get; set; }
        
        /// <summary>
        /// Set by the caller, like the other members here.
        /// </summary>
        public string RequestId { get; set; }
    }
}
