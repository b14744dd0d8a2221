using System;
using System.Linq;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Helpers for Quick Chip decoupling from TransHandler Here for posterity, we can decide if it even needs
    /// to be an interface once it's done in a single class.
    /// </summary>
    public interface IQuickChipData
    {
        #region Quick Chip tenders
        /// <summary>
        /// Account Number from magnetic stripe, entered or RF. Throw away value... only used for cashback and gift card validation.
        /// </summary>
        string AccountNumber { get; set; }

        /// <summary>
        /// Has this transaction been put into "Pre-Read" so it can run in the background,
        /// </summary>
        bool PreRead { get; set; }

        /// <summary>
        /// Set to true in case of Quickchip Payment which requires amount
        /// </summary>
        bool QuickChip { get; set; }

        /// <summary>
        /// Determines if QuickChip is enabled for the provided Pin pad through SetPinPadConfig Request or not
        /// </summary>
        bool IsQuickChipEnabledInConfig { get; set; }

        /// <summary>
        /// Read-only; callers observe the current step but cannot set it through this interface.
        /// </summary>
        QuickChipStep QuickChipStep { get; }

        /// <summary>
        /// Indicates the Quickchip needs an amount to proceed
        /// </summary>
        bool WaitingForAmount { get; set; }

        /// <summary>
        /// Payment Type - Credit, Debit, Cash
        /// </summary>
        PaymentType PaymentType { get; set; }

        /// <summary>
        /// Encrypted contactless IC tender
        /// </summary>
        EncryptedContactlessIccCardData EncryptedContactlessIccCardData { get; set; }

        /// <summary>
        /// Plaintext contactless IC tender.
        /// </summary>
        ContactlessIccCardData ContactlessIccCardData { get; set; }

        /// <summary>
        /// Encrypted contactless MS tender.
        /// </summary>
        EncryptedContactlessMagneticStripeCardData EncryptedContactlessMsdCardData { get; set; }

        /// <summary>
        /// Plaintext contactless MS tender.
        /// </summary>
        ContactlessMagneticStripeCardData ContactlessMsdCardData { get; set; }

        /// <summary>
        /// Encrypted contact-ICC tender.
        /// </summary>
        EncryptedContactIccCardData EncryptedContactIccCardData { get; set; }

        /// <summary>
        /// Plaintext contact-ICC tender.
        /// </summary>
        ContactIccCardData ContactIccCardData { get; set; }

        /// <summary>
        /// Encrypted swiped tender.
        /// </summary>
        EncryptedSwipedCardData EncryptedSwipedCardData { get; set; }

        /// <summary>
        /// Plaintext swiped tender.
        /// </summary>
        SwipedCardData SwipedCardData { get; set; }

        /// <summary>
        /// Encrypted keyed tender.
        /// </summary>
        EncryptedKeyedCardData EncryptedKeyedCardData { get; set; }

        /// <summary>
        /// Plaintext keyed tender.
        /// </summary>
        KeyedCardData KeyedCardData { get; set; }

        /// <summary>
        /// Encrypted pin data.
        /// </summary>
        PinData CardPinData { get; set; }
        #endregion

        /// <summary>
        /// TransactionType specifies what action to take during on the block of data and is a bit wise operation so
        /// if need be, multiple values can be set.
        /// </summary>
        TransactionType TransactionType { get; set; }

        /// <summary>
        ///  Indicates if the PIN was bypassed
        /// </summary>
        bool PinBypassed { get; set; }

        /// <summary>
        ///  Indicates if the PIN was verified
        /// </summary>
        bool PinVerified { get; set; }

        /// <summary>
        /// Captured signature
        /// </summary>
        SignatureData SignatureData { get; set; }

        /// <summary>
        /// Status code to be evaluated for status of signature.
        /// </summary>
        SignatureStatusCodeDto SignatureStatusCode { get; set; }

        /// <summary>
        /// Determines if a quickchip operation is a rollback only operation or is a normal type sale or refund.
        /// </summary>
        QuickChipTransactionType QuickChipType { get; set; }

        /// <summary>
        /// Quickchip attribute indicating the cashback portion of the pre-read transaction. Included
        /// in the pre-read SAF.
        /// </summary>
        decimal CashBackAmount { get; set; }

        /// <summary>
        /// Quickchip attribute indicating the tip portion of the pre-read transction, for dual message.
        /// </summary>
        decimal TipAmount { get; set; }

        /// <summary>
        /// Indicates how a card was entered when a tender has not yet been established
        /// </summary>
        TransactionDataEntryModeDto EntryMode { get; set; }

        /// <summary>
        /// Indicates whether or not a strategic transaction is allowed to fallback to magnetic stripe.
        /// </summary>
        EmvFallbackType EmvFallback { get; set; }

        /// <summary>
        /// True if amount has been supplied for a provisional quick chip transaction.
        /// </summary>
        bool ProvisionalAmountSupplied { get; }

        /// <summary>
        /// Amount to Authorize via provisional quick chip.
        /// </summary>
        decimal ProvisionalAmount { get; set; }

        /// <summary>
        /// Transaction amount (Sum of the amount and other fields).
        /// </summary>
        decimal TransactionAmount { get; set; }

        /// <summary>
        /// Type of EBT card used. Either FoodStamp or CashBenefit
        /// </summary>
        EbtTypeSelection? EbtType { get; set; }

        /// <summary>
        /// 3-digit currency code
        /// </summary>
        string CurrencyCode { get; set; }

        /// <summary>
        /// Pinless POS Conversion Indicator for unique international card conversion fees in an offline only status
        /// for pinless acceptance
        /// </summary>
        string PinlessPosConversionIndicator { get; set; }

        /// <summary>
        /// Clears all data from previous transactions
        /// </summary>
        void Clear();

        /// <summary>
        /// Check whether Quickchip data is empty or not
        /// </summary>
        /// <returns></returns>
        bool IsQuickChipDataEmpty();

        /// <summary>
        /// As the quick chip data may contain multiple tenders this property will indicate which is the tender being used for the transaction
        /// </summary>
        bool IsTransactionDebit { get; set; }

        /// <summary>
        /// New ID of the transaction that was begun by some sort of pre-read.
        /// </summary>
        Guid NewPreReadID { get; set; }

        /// <summary>
        /// Flag to indicate we should preserve the PreReadID that has been set for the lane
        /// and not create a new one since a preread transaction just started.
        /// </summary>
        bool CheckForPreReadId { get; set; }

        /// <summary>
        /// Contains accumulated list of bin verification attributes that will be returned with Payment API response
        /// </summary>
        string BinAttributes { get; set; }

        /// <summary>
        /// Shared flags for all sources used in verifybin quickchip
        /// </summary>
        bool IsCardCreditCapable { get; set; }

        /// <summary>
        /// Shared flags for all sources used in verifybin quickchip
        /// </summary>
        bool IsCardDebitCapable { get; set; }

        /// <summary>
        /// Shared flags for all sources used in verifybin quickchip
        /// </summary>
        bool IsCardDebitOnly { get; set; }

        /// <summary>
        /// Shared flags for all sources used in verifybin quickchip
        /// </summary>
        bool IsCardGiftCapable { get; set; }

        /// <summary>
        /// Shared flags for all sources used in verifybin quickchip
        /// </summary>
        bool IsCardGiftOnly { get; set; }

        /// <summary>
        /// Shared flags for all sources used in verifybin quickchip
        /// </summary>
        bool IsCardEbtCapable { get; set; }

        /// <summary>
        /// Shared flags for all sources used in verifybin quickchip
        /// </summary>
        bool IsCardFleetCapable { get; set; }
    }
}
