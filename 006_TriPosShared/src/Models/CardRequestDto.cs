using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// AccountId, AcceptorId and LaneId are virtual with private setters, so outside this class
    /// only an override can supply them; otherwise they stay null or zero. IsCscSupported is a
    /// string despite its Is prefix.
    /// </summary>
    public class CardRequestDto : ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// Account ID - is set by the terminal based on its first physical step.
        /// </summary>
        public virtual string AccountId { get; private set; }

        /// <summary>
        /// Acceptor ID - is configured on the terminal as part of its hardware configuration and cannot be changed by a host.
        /// </summary>
        public virtual string AcceptorId { get; private set; }

        /// <summary>
        /// Indicates if encrypted card data is needed.
        /// </summary>
        public bool IsEncryptedDataNeeded { get; set; }

        /// <summary>
        /// Indicates if to read a revert to signature application on a hybrid card by trying to read as contactless.
        /// </summary>
        public bool IsNonFinancialCardRead { get; set; }

        /// <summary>
        /// Indicates if to prompt ManualEntry if this is set to true
        /// </summary>
        public bool InokeManualEntry { get; set; }

        /// <summary>
        /// Indicates if CSC card read is needed
        /// </summary>
        public string IsCscSupported { get; set; }

        /// <summary>
        /// Lane ID - Configured host side (when using a Unique lane ID) or computed by an LMR (when using a normal lane ID - each lane corresponding to a given workstation.
        /// <para>
        /// When Unique Lane ID is used, it is configured host-side in the legacy account management system of TPCR (server address required in the terminal's configuration).
        /// </para>
        /// </summary>
        public virtual int LaneId { get; private set; }

        /// <summary>
        /// Unlike the identifier members above, RequestId has a public setter.
        /// </summary>
        public virtual string RequestId { get; set; }
    }
}
