/*
 * Groups one Received flag with a flat set of string fields covering transaction code, card
 * insertion, EMV progress, selection, PIN, authorization, cancellation, error and contactless
 * status.
 */
namespace TriPos.PinPads.Ingenico.EmvStatus
{
    /// <summary>
    /// As a struct it is copied on assignment and when passed by value, so setting properties on a
    /// copy leaves the original unchanged; a default instance has Received false and every string
    /// null.
    /// </summary>
    public struct IngenicoEmvStatus
    {
        /// <summary>
        /// Received is the only non-string member; nothing in this type sets it, so it stays false
        /// until a caller assigns it.
        /// </summary>
        public bool Received { get; set; }
        public string TransactionCode { get; set; }
        public string ChipCardInsertionStatus { get; set; }
        public string EmvProcessStarted { get; set; }
        public string EmvProcessCompleted { get; set; }
        public string HowLanguageSelected { get; set; }
        public string HowApplicationSelected { get; set; }
        public string ApplicationConfirmation { get; set; }
        public string RewardRequestReceived { get; set; }
        public string PaymentTypeRequestReceived { get; set; }
        public string AmountConfirmation { get; set; }
        public string LastPinTry { get; set; }
        public string OfflinePinEntered { get; set; }
        public string AccountTypeSelected { get; set; }
        public string AuthorizationRequestSent { get; set; }
        public string AuthorizationResponseReceived { get; set; }
        public string AuthorizationConfirmationRequestSent { get; set; }
        public string TransactionCancelled { get; set; }
        public string CardReadability { get; set; }
        public string CardOrAppBlocked { get; set; }
        public string ErrorOrIncompletionDetected { get; set; }
        public string PrematureCardRemoval { get; set; }
        public string CardNotSupported { get; set; }
        public string MacVerification { get; set; }
        public string PostConfirmationWaitStarted { get; set; }
        public string SignatureRequestStarted { get; set; }
        public string TransactionPreparationResponseSent { get; set; }
        public string EmvFlowSuspended { get; set; }
        public string OnlinePinEntryRequested { get; set; }
        /// <summary>
        /// Like the other status fields, this is kept as raw text with no parsing or validation in
        /// this type.
        /// </summary>
        public string EmvCurrentStep { get; set; }
        public string ContactlessTransactionStarted { get; set; }
        public string ContactlessErrorFlag { get; set; }
        public string EmvCashback { get; set; }
        /// <summary>
        /// Contactless fields sit alongside the contact ones in the same instance, so one value can
        /// carry both kinds of status.
        /// </summary>
        public string ContactlessStatus { get; set; }
        public string ContactlessError { get; set; }
    }
}
