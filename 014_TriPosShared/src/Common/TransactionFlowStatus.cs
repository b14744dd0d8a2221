/*
 * Outcomes a transaction flow can end with, from approval and decline to card, chip, pin pad and
 * contactless errors. No values are written, so None is 0 and each later member is one more than
 * the one before, up to 35 for ContactlessMsdNotSupported. Adding a member in the middle renumbers
 * every member after it.
 */
namespace TriPos.Shared.Common
{
    public enum TransactionFlowStatus
    {
        None,
        Success,
        Declined,
        Approved,
        Restart,
        Failed,
        HostError,
        Timeout,
        FailedVerification,
        CardError,
        UnknownCard,
        UnsupportedCard,
        DeviceError,
        Cancelled,
        ChipError,
        PinPadError,
        PinPadTimeout,
        ChipReaderError,
        UseChipReader,
        UseMagneticStripe,
        CardRemoved,
        CardBlocked,
        CardNotSupported,
        BadCard,
        CandidateListEmpty,
        IssuerAuthenticationFailed,
        CardDataEncryptionNotEnabled,
        InvalidLane,
        SwipedCardIsChipCapable,
        ApprovedByMerchant,
        ApprovedExceptCashback,
        ApplicationBlocked,
        PreReadSuccessful,
        ContactlessMsdDisabled,
        ContactlessEmvDisabled,
        ContactlessMsdNotSupported,
    }
}
