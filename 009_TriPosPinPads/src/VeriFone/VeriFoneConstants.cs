using TriPos.Shared.Common;

namespace TriPos.PinPads.VeriFone
{
    /// <summary>
    /// Country codes as the numbers an XPI country mode holds.
    /// </summary>
    public static class CountryCodes
    {
        public const int USA = (int)CountryCode.Usa;
    }

    /// <summary>
    /// Tags of the magnetic stripe data of the legacy (masked data) interface. The callers do not
    /// show the number; it is numbered in a block no card tag uses.
    /// </summary>
    public static class MsrCardData
    {
        public const EmvTag GenericMasterServerTag = (EmvTag)0xFFFF42;
    }

    /// <summary>
    /// Tags of the CXPI chip and encrypted card data replies. The payment type tag is the one the
    /// XPI extractor reads; the masked PAN tag's number is not shown by the callers and is
    /// numbered in a block no card tag uses.
    /// </summary>
    public static class Emv
    {
        public const EmvTag PaymentTypeTag = EmvTag.EncryptedPaymentType;
        public const EmvTag MaskedPanTag = (EmvTag)0xFFFF43;
    }

    /// <summary>
    /// Encrypted payment types of the CXPI reply: the values the XPI pad's own switch reads (1
    /// swiped, 2 contact chip, 3 keyed, 4 contactless magnetic stripe); contactless chip is not
    /// shown there and takes the next number.
    /// </summary>
    public enum EmvPaymentType : ushort
    {
        SwipedCard = 0x0001,
        Contact = 0x0002,
        KeyedCard = 0x0003,
        MagStripe = 0x0004,
        MagStripeContactless = 0x0005
    }

    /// <summary>
    /// The lane's preferredAid setting: 0 no preference, 1 prefer US common debit AID, 2 prefer
    /// global debit AID (as the Ingenico configuration states). Credit is not in that scheme and
    /// takes the next number.
    /// </summary>
    public static class PreferredAid
    {
        public const int DebitAid = 1;
        public const int CreditAid = 3;
    }

    public enum PreferredAidType
    {
        None = 0,
        Debit = 1,
        Credit = 3
    }

    /// <summary>
    /// Entry methods under the names the VeriFone pieces use.
    /// </summary>
    public static class CardEntryMethods
    {
        public const CardDataEntryMethods Swiped = CardDataEntryMethods.Swiped;
        public const CardDataEntryMethods Keyed = CardDataEntryMethods.Keyed;
        public const CardDataEntryMethods Emv = CardDataEntryMethods.ContactIcc;
    }

    public static class PinPadCardEntryMethod
    {
        public const CardDataEntryMethods Swiped = CardDataEntryMethods.Swiped;
        public const CardDataEntryMethods Keyed = CardDataEntryMethods.Keyed;
    }

    public static class EntryMethodsBitmask
    {
        public const CardDataEntryMethods Keyed = CardDataEntryMethods.Keyed;
    }
}
