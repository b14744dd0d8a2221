/*
 * Value sets that request and response models use for signatures, currency, devices, payment
 * results, serial settings, terminals and tips. Most of these enums number their members
 * implicitly from 0 in written order, so inserting or moving a member renumbers every member after
 * it. The enums with explicit numbers keep their values whatever the order.
 */
namespace TriPos.Api.ServiceModels
{
    public enum CreditSaleSignaturePromptOption
    {
        /// <summary>
        /// Setting None to -1 shifts the rest to Always 0, Never 1 and UseThreshold 2, so an unset
        /// field reads as Always rather than None.
        /// </summary>
        None = -1,
        Always,
        Never,
        UseThreshold
    }

    /// <summary>
    /// Values are ISO 4217 numeric codes, so casting to int gives 840 for US dollars and 124 for
    /// Canadian dollars; None is 0.
    /// </summary>
    public enum CurrencyCode
    {
        None = 0,
        Usd = 840,
        Cad = 124
    }

    public enum DriverTypes
    {
        Null,
        VeriFoneXpi,
        VeriFoneCXpi,
        VeriFoneFormAgentXpi,
        Virtual,
        IngenicoRba,
        DebitNull,
        GiftNull,
        FinancialCardReadNull,
        NullPinPadDoesNotSupportSignature,
        NullPinPadReturnsContactlessMsd,
        NullPinPadReturnsEncryptedContactlessMsd,
        ConfigurableNull,
        Unknown,
        IngenicoUpp
    }

    public enum HandshakeTypes
    {
        None,
        XonXoff,
        RequestToSend
    }

    public enum HostDriverTypes
    {
        Null,
        Express
    }

    public enum PaymentType
    {
        None,
        Credit,
        Debit,
        Gift,
        Ebt,
        NoAction,
        NotApplicable,
        NotSet,
        Unknown
    }

    public enum ProcessorResponseCode
    {
        Unknown,
        Approved,
        PartialApproval,
        Decline,
        ExpiredCard,
        Duplicate,
        PickUpCard,
        ReferralCallIssuer,
        InvalidData,
        ApprovedExceptCashback,
        NotAllowed
    }

    /// <summary>
    /// Codes are grouped in blocks starting at 0, 100 and 200 and carry explicit numbers, so a new
    /// member can join a block without changing stored values.
    /// </summary>
    public enum SignatureStatusCode
    {
        Unknown = 0,
        SignatureRequired = 1,
        SignaturePresent = 2,
        SignatureRequiredCancelledByCardholder = 100,
        SignatureRequiredNotSupportedByPinPad = 101,
        SignatureRequiredPinPadError = 102,
        SignatureNotRequiredByThresholdAmount = 200,
        SignatureNotRequiredByPaymentType = 201,
        SignatureNotRequiredByTransactionType = 202,
        SignatureRequiredButPromptSuppressedByMerchant = 203,
        SignatureNotRequiredByUnattendedPinPad = 204
    }

    public enum StopBitTypes
    {
        None,
        One,
        OnePointFive,
        Two
    }

    public enum SelectionForm
    {
        YesNoTextArea,
        MultiOption,
        MultiOptionTextArea
    }

    /// <summary>
    /// Explicit numbers 0 to 6 keep each value fixed even if members are reordered.
    /// </summary>
    public enum TerminalTypes
    {
        Unknown = 0,
        PointOfSale = 1,
        ECommerce = 2,
        Moto = 3,
        FuelPump = 4,
        Atm = 5,
        Voice = 6
    }

    public enum TipOtherOption
    {
        Other,
        None,
        OtherNone,
        NoneOther
    }

    public enum TipType
    {
        Amount,
        Percentage,
        Prompt
    }

    public enum TypeOfLane
    {
        ip,
        serial
    }
}
