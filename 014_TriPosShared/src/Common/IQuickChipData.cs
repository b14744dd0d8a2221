/*
 * Holds the state an implementer keeps across a quick-chip card flow: step flags, the card data
 * captured in each entry form, PIN and signature results, and the amounts. Each card source has
 * both a plain slot and an encrypted slot, and the interface alone doesn't say which one is
 * filled. Clear and IsQuickChipDataEmpty reset that state and test it.
 */
using TriPos.Shared.Models;
using PaymentType = TriPos.Shared.Common.PaymentType;

namespace TriPos.Shared.Common
{
    public interface IQuickChipData
    {
        bool PreRead { get; set; }

        bool QuickChip { get; set; }

        /// <summary>
        /// Read-only here, unlike the settable PreRead and QuickChip flags, so callers can't set
        /// the step through this interface.
        /// </summary>
        QuickChipStep QuickChipStep { get; }

        bool WaitingForAmount { get; set; }

        PaymentType PaymentType { get; set; }

        EncryptedContactlessIccCardData EncryptedContactlessIccCardData { get; set; }

        ContactlessIccCardData ContactlessIccCardData { get; set; }

        EncryptedContactlessMagneticStripeCardData EncryptedContactlessMsdCardData { get; set; }

        ContactlessMagneticStripeCardData ContactlessMsdCardData { get; set; }

        EncryptedContactIccCardData EncryptedContactIccCardData { get; set; }

        ContactIccCardData ContactIccCardData { get; set; }

        EncryptedSwipedCardData EncryptedSwipedCardData { get; set; }

        SwipedCardData SwipedCardData { get; set; }

        EncryptedKeyedCardData EncryptedKeyedCardData { get; set; }
            
        KeyedCardData KeyedCardData { get; set; }

        PinData CardPinData { get; set; }

        TransactionType TransactionType { get; set; }

        bool PinBypassed { get; set; }

        bool PinVerified { get; set; }

        SignatureData SignatureData { get; set; }

        /// <summary>
        /// Signature statuscode
        /// </summary>
        SignatureStatusCodeDto SignatureStatusCode { get; set; }

        QuickChipTransactionType QuickChipType { get; set; }

        decimal CashBackAmount { get; set; }

        decimal TipAmount { get; set; }

        TransactionDataEntryModeDto EntryMode { get; set; }

        EmvFallbackType EmvFallback { get; set; }

        /// <summary>
        /// Get-only, beside the settable ProvisionalAmount; how it is worked out is left to
        /// implementers.
        /// </summary>
        bool ProvisionalAmountSupplied { get; }

        decimal ProvisionalAmount { get; set; }

        decimal TransactionAmount { get; set; }

        void Clear();

        bool IsQuickChipDataEmpty();
    }
}
