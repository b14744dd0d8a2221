using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
    /// <summary>
    /// Tags and encrypted payment types of the CXPI encrypted card data reply. The card data and
    /// KSN tags are the E07 tags the CXPI pad reads; the payment type tag and values are the ones
    /// the XPI extractor reads (1 swiped, 2 contact chip, 3 keyed, 4 contactless magnetic stripe).
    /// </summary>
    public static class CXPITags
    {
        public const EmvTag EncryptedPaymentType = EmvTag.EncryptedPaymentType;
        public const EmvTag EncryptedCardData = (EmvTag)0xDF9020;
        public const EmvTag EncryptedCardDataKsn = (EmvTag)0xDF9021;

        /// <summary>
        /// The callers do not show the numbers of the encrypted PAN tags; they are numbered in a
        /// block no card tag uses.
        /// </summary>
        public const EmvTag EncryptedPanFirst12Digits = (EmvTag)0xFFFF40;
        public const EmvTag EncryptedPanLast4Digits = (EmvTag)0xFFFF41;

        public const ushort EncryptedPaymentTypeKeyedMagneticStripe = 0x0001;
        public const ushort EncryptedPaymentTypeEmvContactCard = 0x0002;
        public const ushort EncryptedPaymentTypeManuallyKeyedCard = 0x0003;
        public const ushort EncryptedPaymentTypeTapMagneticStripe = 0x0004;

        /// <summary>
        /// Not shown by the callers; the next number after the four known types.
        /// </summary>
        public const ushort EncryptedPaymentTypeEmvContactlessCard = 0x0005;
    }
}
