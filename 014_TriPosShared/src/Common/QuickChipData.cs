/*
 * Collects state across the steps of a quick-chip or pre-read card flow: two mode flags, one slot
 * per kind of card data, PIN and signature results, and amounts. QuickChipStep is derived from the
 * two flags rather than stored. Clear and IsQuickChipDataEmpty cover the same seventeen members,
 * so a freshly cleared instance reports empty. The PIN outcome flags, signature, amounts, entry
 * mode and fallback keep their values through Clear.
 */
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public class QuickChipData : IQuickChipData
    {
        public bool PreRead { get; set; }
        public bool QuickChip { get; set; }

        /// <summary>
        /// Exactly one flag must be set: QuickChip alone gives QuickChip, PreRead alone gives
        /// PreRead, and both or neither give Error.
        /// </summary>
        public QuickChipStep QuickChipStep
        {
            get
            {
                if (QuickChip && PreRead == false)
                {
                    return QuickChipStep.QuickChip;
                }

                if (PreRead && QuickChip == false)
                {
                    return QuickChipStep.PreRead;
                }

                return QuickChipStep.Error;
            }
        }

        public bool WaitingForAmount { get; set; }

        public PaymentType PaymentType { get; set; }
        /// <summary>
        /// Each card-data kind has its own slot, and nothing in this class limits how many are
        /// filled at once.
        /// </summary>
        public EncryptedContactlessIccCardData EncryptedContactlessIccCardData { get; set; }
        public ContactlessIccCardData ContactlessIccCardData { get; set; }
        public EncryptedContactlessMagneticStripeCardData EncryptedContactlessMsdCardData { get; set; }
        public ContactlessMagneticStripeCardData ContactlessMsdCardData { get; set; }
        public EncryptedContactIccCardData EncryptedContactIccCardData { get; set; }
        public ContactIccCardData ContactIccCardData { get; set; }
        public EncryptedSwipedCardData EncryptedSwipedCardData { get; set; }
        public SwipedCardData SwipedCardData { get; set; }
        public EncryptedKeyedCardData EncryptedKeyedCardData { get; set; }
        public KeyedCardData KeyedCardData { get; set; }
        public PinData CardPinData { get; set; }
        public TransactionType TransactionType { get; set; }
        public bool PinBypassed { get; set; }
        public bool PinVerified { get; set; }
        public SignatureData SignatureData { get; set; }
        public SignatureStatusCodeDto SignatureStatusCode { get; set; }
        public QuickChipTransactionType QuickChipType { get; set; }
        public decimal CashBackAmount { get; set; }
        public decimal TipAmount { get; set; }
        public TransactionDataEntryModeDto EntryMode { get; set; }
        public EmvFallbackType EmvFallback { get; set; }

        /// <summary>
        /// Whether a ProvisionalAmount has been supplied.
        /// </summary>
        /// <remarks>From ApplicationSelection callback.</remarks>
        public bool ProvisionalAmountSupplied => (this.ProvisionalAmount != decimal.Zero && this.ProvisionalAmount > decimal.Zero);

        /// <summary>
        /// The ProvisionalAmount to display for the customer.
        /// </summary>
        /// <remarks>From Select Application and OnlinePin callbacks</remarks>
        public decimal ProvisionalAmount { get; set; }

        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// Resets the flags, every card-data slot, the PIN data and the three type enums.
        /// PinBypassed, PinVerified, the signature data and status, cash back, tip, entry mode, EMV
        /// fallback and both amounts are left unchanged.
        /// </summary>
        public void Clear()
        {
            PreRead = false;
            QuickChip = false;
            WaitingForAmount = false;
            ContactIccCardData = null;
            ContactlessIccCardData = null;
            ContactlessMsdCardData = null;
            EncryptedContactIccCardData = null;
            EncryptedContactlessIccCardData = null;
            EncryptedContactlessMsdCardData = null;
            EncryptedKeyedCardData = null;
            EncryptedSwipedCardData = null;
            KeyedCardData = null;
            SwipedCardData = null;
            CardPinData = null;
            // None and Unknown are the empty markers that IsQuickChipDataEmpty checks for.
            PaymentType = PaymentType.None;
            TransactionType = TransactionType.Unknown;
            QuickChipType = QuickChipTransactionType.None;
        }

        /// <summary>
        /// True only when every member that Clear resets is at its reset value; a populated amount
        /// or signature does not make it false.
        /// </summary>
        public bool IsQuickChipDataEmpty()
        {
            return (PreRead == false &&
                    QuickChip == false &&
                    WaitingForAmount == false &&
                    ContactIccCardData == null &&
                    ContactlessIccCardData == null &&
                    ContactlessMsdCardData == null &&
                    EncryptedContactIccCardData == null &&
                    EncryptedContactlessIccCardData == null &&
                    EncryptedContactlessMsdCardData == null &&
                    EncryptedKeyedCardData == null &&
                    EncryptedSwipedCardData == null &&
                    KeyedCardData == null &&
                    SwipedCardData == null &&
                    CardPinData == null &&
                    PaymentType == PaymentType.None &&
                    TransactionType == TransactionType.Unknown &&
                    QuickChipType == QuickChipTransactionType.None
            );
        }
                    
    }
}
