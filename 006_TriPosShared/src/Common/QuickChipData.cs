namespace TriPos.Shared.Common
{
    using System;
    using Models;

    /// <summary>
    /// This interface describes quick chip (pre-read card) data available to external callers.
    /// </summary>
    public class QuickChipData : IQuickChipData
    {
        /// <summary>
        /// Gets or sets the account number.
        /// </summary>
        public string AccountNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether pre-read has occurred.
        /// </summary>
        public bool PreRead { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not quick chip has occurred.
        /// </summary>
        public bool QuickChip { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Scenario.QuickChip == true.
        /// </summary>
        public bool IsQuickChipEnabledInConfig { get; set; }

        /// <summary>
        /// Gets the current quick chip step. If there is no step yet, we'll still say error.
        /// </summary>
        public QuickChipStep QuickChipStep
        {
            get
            {
                // When both flags match, the step is IsQuickChipEnabledInConfig if config enables
                // quick chip, otherwise Error. This covers both the no-step state and the
                // inconsistent state where both are true.
                if (this.QuickChip == this.PreRead)
                {
                    if (this.IsQuickChipEnabledInConfig)
                    {
                        return QuickChipStep.IsQuickChipEnabledInConfig;
                    }
                    
                    return QuickChipStep.Error;
                }

                // Only reachable when the flags differ. PreRead alone means PreRead, and QuickChip
                // alone falls through to QuickChip.
                if (this.PreRead && !this.QuickChip)
                {
                    return QuickChipStep.PreRead;
                }

                return QuickChipStep.QuickChip;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the the VIPA server is waiting for the amount.
        /// </summary>
        public bool WaitingForAmount { get; set; }

        /// <summary>
        /// Gets or sets the payment type that quick chip is configured for.
        /// </summary>
        public PaymentType PaymentType { get; set; }

        /// <summary>
        /// Gets or sets the ICC data obtained from the contactless pre-read (quick chip).
        /// </summary>
        public EncryptedContactlessIccCardData EncryptedContactlessIccCardData { get; set; }

        /// <summary>
        /// Gets or sets the ICC data obtained from the contactless pre-read (quick chip).
        /// </summary>
        public ContactlessIccCardData ContactlessIccCardData { get; set; }

        /// <summary>
        /// Gets or sets the msd data obtained from the contactless pre-read (quick chip).
        /// </summary>
        public EncryptedContactlessMagneticStripeCardData EncryptedContactlessMsdCardData { get; set; }

        /// <summary>
        /// Gets or sets the msd data obtained from the contactless pre-read (quick chip).
        /// </summary>
        public ContactlessMagneticStripeCardData ContactlessMsdCardData { get; set; }

        /// <summary>
        /// Gets or sets the EMV contact ICC data obtained from the contactless pre-read (quick chip).
        /// </summary>
        public EncryptedContactIccCardData EncryptedContactIccCardData { get; set; }

        /// <summary>
        /// Gets or sets the ICC data obtained from the contactless pre-read (quick chip).
        /// </summary>
        public ContactIccCardData ContactIccCardData { get; set; }

        /// <summary>
        /// Gets or sets the swiped card data obtained from the contactless pre-read (quick chip).
        /// </summary>
        public EncryptedSwipedCardData EncryptedSwipedCardData { get; set; }

        /// <summary>
        /// Gets or sets the ICC data obtained from the swiped pre-read (quick chip).
        /// </summary>
        public SwipedCardData SwipedCardData { get; set; }

        /// <summary>
        /// Gets or sets the key card data obtained from the contactless pre-read (quick chip).
        /// </summary>
        public EncryptedKeyedCardData EncryptedKeyedCardData { get; set; }

        /// <summary>
        /// Gets or sets the keyed card data obtained from the contactless pre-read (quick chip).
        /// </summary>
        public KeyedCardData KeyedCardData { get; set; }

        /// <summary>
        /// Gets or sets the PIN obtained from the contactless pre-read (quick chip).
        /// </summary>
        public PinData CardPinData { get; set; }

        /// <summary>
        /// Gets or sets the transaction type.
        /// </summary>
        public TransactionType TransactionType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the PIN was bypassed.
        /// </summary>
        public bool PinBypassed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the PIN is verified.
        /// </summary>
        public bool PinVerified { get; set; }

        /// <summary>
        /// Gets or sets the signature.
        /// </summary>
        public SignatureData SignatureData { get; set; }

        /// <summary>
        /// Gets or sets the signature status code.
        /// </summary>
        public SignatureStatusCodeDto SignatureStatusCode { get; set; }

        /// <summary>
        /// Gets or sets the Quick Chip transaction type.
        /// </summary>
        public QuickChipTransactionType QuickChipType { get; set; }

        /// <summary>
        /// Gets or sets the cash back amount.
        /// </summary>
        public decimal CashBackAmount { get; set; }

        /// <summary>
        /// Gets or sets the tip amount.
        /// </summary>
        public decimal TipAmount { get; set; }

        /// <summary>
        /// Gets or sets the EMV card entry type.
        /// </summary>
        public TransactionDataEntryModeDto EntryMode { get; set; }

        /// <summary>
        /// Gets or sets EMV fallback type.
        /// </summary>
        public EmvFallbackType EmvFallback { get; set; }

        /// <summary>
        /// Gets a value indicating whether the provisional amount is supplied.
        /// </summary>
        public bool ProvisionalAmountSupplied => this.ProvisionalAmount != 0 && this.ProvisionalAmount > 0;

        /// <summary>
        /// Gets or sets the maximum amount of a transaction for which the transaction may be
        /// approved without obtaining the final transaction data from the payment device.
        /// </summary>
        public decimal ProvisionalAmount { get; set; }

        /// <summary>
        /// Gets or sets the total amount of the transaction should be the base amount + tip amount or the preread amount.
        /// </summary>
        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// Gets or sets the EBT type.
        /// </summary>
        public EbtTypeSelection? EbtType { get; set; }

        /// <summary>
        /// Gets or sets the currency code.
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Gets or sets the PINless Point of Service Conversion Indicator as 
        /// outlined by the MasterCard documentation in the Global Clearing 
        /// Management System Reference Manual. This will usually be "N" unless a
        /// PINless debit card is used that supports EMV and a PIN pad is present
        /// to prompt the user to indictate if they would like to use the signature
        /// method instead of being PINless.
        /// </summary>
        public string PinlessPosConversionIndicator { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the transaction has Debit or has been PIN bypassed.
        /// </summary>
        public bool IsTransactionDebit { get; set; }

        /// <summary>
        /// Gets or sets the new pre-read id.
        /// </summary>
        public Guid NewPreReadID { get; set; }

        /// <summary>
        /// Gets or sets the pre-read id.
        /// </summary>
        public Guid PreReadId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is a preread
        /// </summary>
        public bool CheckForPreReadId { get; set; }

        /// <summary>
        /// Gets or sets the BIN attributes of the card. This should be decrypted when sent to the service.
        /// </summary>
        public string BinAttributes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the card is credit capable.
        /// </summary>
        public bool IsCardCreditCapable { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the card is debit capable.
        /// </summary>
        public bool IsCardDebitCapable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the card is debit only.
        /// </summary>
        public bool IsCardDebitOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the card is gift capable.
        /// </summary>
        public bool IsCardGiftCapable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the card is gift only.
        /// </summary>
        public bool IsCardGiftOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the card is EBT capable.
        /// </summary>
        public bool IsCardEbtCapable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the card is fleet capable.
        /// </summary>
        public bool IsCardFleetCapable { get; set; }

        /// <summary>
        /// Clears internal state.
        /// </summary>
        public void Clear()
        {
            // Clear does not reset SignatureData, SignatureStatusCode, pin flags, amounts,
            // EntryMode, EmvFallback, PreReadId, CheckForPreReadId or BinAttributes, so these
            // survive between transactions.
            this.PreRead = false;
            this.QuickChip = false;
            this.IsQuickChipEnabledInConfig = false;
            this.WaitingForAmount = false;
            this.ContactIccCardData = null;
            this.ContactlessIccCardData = null;
            this.ContactlessMsdCardData = null;
            this.EncryptedContactIccCardData = null;
            this.EncryptedContactlessIccCardData = null;
            this.EncryptedContactlessMsdCardData = null;
            this.EncryptedKeyedCardData = null;
            this.EncryptedSwipedCardData = null;
            this.KeyedCardData = null;
            this.SwipedCardData = null;
            this.CardPinData = null;
            this.PaymentType = PaymentType.None;
            this.TransactionType = TransactionType.Unknown;
            this.QuickChipType = QuickChipTransactionType.None;
            this.EbtType = null;
            this.CurrencyCode = null;
            this.IsTransactionDebit = false;
            // NewPreReadID is reset but PreReadId is kept.
            this.NewPreReadID = Guid.Empty;
            this.IsCardCreditCapable = false;
            this.IsCardDebitCapable = false;
            this.IsCardDebitOnly = false;
            this.IsCardGiftCapable = false;
            this.IsCardGiftOnly = false;
            this.IsCardEbtCapable = false;
            this.IsCardFleetCapable = false;
        }

        /// <summary>
        /// Determines whether this data structure does not contain any quick chip data.
        /// </summary>
        /// <returns>
        /// True or false whether the quick chip data is null.
        /// </returns>
        public bool IsQuickChipDataEmpty()
        {
            // IsQuickChipEnabledInConfig and NewPreReadID are not part of this test, so data
            // holding either still counts as empty.
            var isQuickChipDataEmpty =
                this.PreRead == false &&
                this.QuickChip == false &&
                this.WaitingForAmount == false &&
                this.ContactIccCardData == null &&
                this.ContactlessIccCardData == null &&
                this.ContactlessMsdCardData == null &&
                this.EncryptedContactIccCardData == null &&
                this.EncryptedContactlessIccCardData == null &&
                this.EncryptedContactlessMsdCardData == null &&
                this.EncryptedKeyedCardData == null &&
                this.EncryptedSwipedCardData == null &&
                this.KeyedCardData == null &&
                this.SwipedCardData == null &&
                this.CardPinData == null &&
                this.PaymentType == PaymentType.None &&
                this.TransactionType == TransactionType.Unknown &&
                this.QuickChipType == QuickChipTransactionType.None &&
                this.EbtType == null &&
                this.CurrencyCode == null &&
                this.IsTransactionDebit == false;

            return isQuickChipDataEmpty;
        }
    }
}
