using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Encapsulates the PinData or Signature data used to continue an existing EMV transaction.
    /// </summary>
    public class ContinueEmvTransactionData : ISignatureResult
    {
        /// <summary>
        /// Members default to null, so check each before use; any combination may be set.
        /// </summary>
        public PinData PinData { get; set; }
        public SignatureData Signature { get; set; }
        public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        public TlvCollection Tags { get; set; }
    }
}
