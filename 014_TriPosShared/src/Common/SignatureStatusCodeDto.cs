namespace TriPos.Shared.Common
{
    /// <summary>
    /// Numbers are grouped: 1 and 2 mean a signature is needed or already present, the 100s mean it
    /// was needed but not captured, and the 200s mean it was not needed. Checks by range depend on
    /// this grouping. 203 is not used, so it must not be assumed to exist. Unknown is 0, so an
    /// unset status never matches any of these groups.
    /// </summary>
    public enum SignatureStatusCodeDto
    {
        Unknown = 0,

        /// <summary>
        /// A signature is required either because of global settings or because of the thresholdamount or because the PaymentType requires a signature
        /// </summary>
        SignatureRequired = 1,

        /// <summary>
        /// The transaction has signaturedata present (offline signature)
        /// </summary>
        SignaturePresent = 2,

        /// <summary>
        /// Possible signature reasons: The client side has indicated that there exists no signaturedata, but the transaction still requires a signature.
        /// This requirement is fullfilled.
        /// </summary>

        SignatureRequiredCancelledByCardholder = 100,

        SignatureRequiredNotSupportedByPinPad = 101,

        SignatureRequiredPinPadError = 102,

        SignatureRequiredButPromptSuppressedByMerchant = 103,

        // Possible signature not required reasons

        SignatureNotRequiredByThresholdAmount = 200,

        SignatureNotRequiredByPaymentType = 201,

        SignatureNotRequiredByTransactionType = 202,

        SignatureNotRequiredByUnattendedPinPad = 204
    }
}
