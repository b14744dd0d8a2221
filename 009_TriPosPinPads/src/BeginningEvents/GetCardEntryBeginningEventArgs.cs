using TriPos.Shared.Common;

namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Prompts the cardholder to present their card to the card reading device.  It is expected the POS has handled the prompting of 
    /// credit vs debit and passes this to the PED as part of this event.  This will cause the PED screen to prompt the cardholder to present their card
    /// to the  card reading device.  In case of emergency, the cardholder has the opportunity to key their card data. 
    /// </summary>
    public class GetCardEntryBeginningEventArgs : BeginningEventArgs
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the user input timeout.
        /// </summary>
        /// <value>
        /// The user input timeout.
        /// </value>
        public int UserInputTimeout { get; set; } = 60000;

        /// <summary>
        /// Debit, Credit, Keyed, etc.
        /// </summary>
        public CardDataEntryMethods AllowedEntryMethods { get; set; }

        /// <summary>
        /// Gets or sets the purchase amount.
        /// If for an EMV transaction the total amount will be added after a GetCardEntry.
        /// </summary>
        /// <value>
        /// The purchase amount.
        /// </value>
        public decimal PurchaseAmount { get; set; }

        /// <summary>
        /// Extra data for the null pin pad only.
        /// </summary>
        public NullPinPadGetCardEntryBeginningEventArgs NullPinPadGetCardEntryBeginningEventArgs { get; set; }
        /// <summary>
        /// Controls whether the amount is shown while the card is being entered.
        /// </summary>
        public bool DisplayTransactionAmount { get; set; }

        /// <summary>
        /// Gets or sets requested cashback amount.
        /// Blank if this is for an EMV transaction.
        /// </summary>
        public decimal RequestedCashbackAmount { get; set; }

        /// <summary>
        /// Gets or sets the card read timeout.
        /// </summary>
        /// <value>
        /// The card read timeout.
        /// </value>
        public int CardReadTimeout { get; set; }

        /// <summary>
        /// Gets or sets if allow debit.
        /// </summary>
        public bool? AllowDebit { get; set; }

        /// <summary>
        /// Gets or sets flag for credit only allowed or not.
        /// </summary>
        public bool IsCreditOnly { get; set; }

        /// <summary>
        /// The allowed payment types
        /// </summary>
        public PaymentType[] AllowedPaymentTypes { get; set; }

        /// <summary>
        /// The unsupported payment type messages
        /// </summary>
        public string UnSupportedPaymentTypeMessage { get; set; }

        /// <summary>
        /// Should custom aid screen should be displayed?
        /// </summary>
        public bool IsDisplayCustomAidScreen { get; set; }

        /// <summary>
        /// Is Debit Refund supported?
        /// </summary>
        public bool IsDebitRefundSupported { get; set; }

        /// <summary>
        /// Is Debit supported?
        /// </summary>
        public bool IsDebitSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the EMV txn can fallback to MSR.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is emv fallback; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmvFallback { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this [is contactless emv entry allowed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is contactless emv entry allowed]; otherwise, <c>false</c>.
        /// </value>
        public bool IsContactlessEmvEntryAllowed { get; set; }

        /// <summary>
        /// Gets or sets the card retry count.
        /// </summary>
        /// <value>
        /// The card retry count.
        /// </value>
        public int CardRetryCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the request has Token enabled.
        /// </summary>
        public bool IsTokenCreateRequest { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GetCardEntryBeginningEventArgs" /> class.
        /// </summary>
        /// <param name="action">The beginning event action.</param>
        public GetCardEntryBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }

        #endregion
    }
}
