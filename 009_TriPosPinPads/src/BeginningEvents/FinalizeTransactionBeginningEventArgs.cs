using TriPos.Shared.Common;

namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Returns the result of an online or offline EMV transaction.
    /// </summary>
    public class FinalizeTransactionBeginningEventArgs : BeginningEventArgs
    {
        /// <summary>
        /// These fields report the outcome to the terminal and do not change it.
        /// </summary>
        public FinalizeTransactionBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }

        /// <summary>
        /// Indicates if the transaction was approved offline or was approved online by the Chip Card.
        /// Can indicate decline as well
        /// </summary>
        public bool Approved { get; set; }

        /// <summary>
        /// Indicates if an online transaction was sent. 
        /// If false, an offline transaction occurred
        /// </summary>
        public bool ProcessedOnline { get; set; }

        /// <summary>
        /// Approval code.
        /// </summary>
        public string ApprovalCode  { get; set; }

        /// <summary>
        /// Indicates to the terminal that a signature should be prompted on a signature input device.
        /// </summary>
        public bool GetSignature { get; set; }

        /// <summary>
        /// Entry method used for the card, alongside the TLV response tags returned to the chip.
        /// </summary>
        public CardDataEntryMethods CardDataEntryMethod { get; set; }

        public TlvCollection ResponseTags { get; set; }

        public bool IsOfflineTransaction { get; set; }

        /// <summary>
        /// When true, an offline approval from the chip is not accepted.
        /// </summary>
        public bool RejectOfflineApproval { get; set; }
    }
}
