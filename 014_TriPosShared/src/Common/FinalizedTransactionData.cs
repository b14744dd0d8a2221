using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Encapsulates the Signature and SignatureStatusCode for Signature Capture Transactions.
    /// </summary>
    public class FinalizedTransactionData : ISignatureResult
    {
        /// <summary>
        /// Last known SignatureDto information.
        /// </summary>
        public SignatureData Signature { get; set; }

        /// <summary>
        /// Last known SignatureStatusCode.
        /// </summary>
        public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }

        /// <summary>
        /// Unlike ContinueEmvTransactionData this carries no PinData; Tags stays null unless set.
        /// </summary>
        public TlvCollection Tags { get; set; }
    }
}
