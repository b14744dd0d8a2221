/*
 * Enumerations for fleet line-item codes, lodging prestigious property limits and the status a
 * transaction flow ends with. None of them carries explicit numbers, so each value is its position
 * counted from 0. Order therefore matters to anything stored or compared as a number.
 */
namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Each fleet code lists NotSupported first, so a field that is never set reads as not
    /// supported.
    /// </summary>
    public enum FleetDebitCreditCode
    {
        NotSupported,
        ExtendedItemAmountIsCredit,
        ExtendedItemAmountIsDebit
    }

    public enum FleetDiscountCode
    {
        NotSupported,
        AmountIsDiscounted,
        AmountIsNotDiscounted
    }

    public enum FleetNetGrossCode
    {
        NotSupported,
        ItemAmountIncludesTaxAmount,
        ItemAmountDoesNotIncludeTaxAmount
    }

    /// <summary>
    /// NonParticipant is 0, and the three limit tiers follow as 1, 2 and 3.
    /// </summary>
    public enum LodgingPrestigiousPropertyCode
    {
        NonParticipant,
        FiveHundredDollarLimit,
        OneThousandDollarLimit,
        OneThousandFiveHundredDollarLimit
    }

    /// <summary>
    /// Statuses are numbered by position: None 0, Success 1, Declined 2, Approved 3 and onward.
    /// Appending a status keeps existing numbers, while inserting one shifts every later value.
    /// </summary>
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
        InvalidLane,
        SwipedCardIsChipCapable,
        ApprovedByMerchant,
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
        ApprovedExceptCashback,
        ApplicationBlocked,
        PreReadSuccessful,
        ContactlessMsdDisabled,
        ContactlessEmvDisabled,
        ContactlessMsdNotSupported,
        ProgrammaticallyCancelled,
        DccRequested,
        Successful,
        PartialTransactionSuccess,
        SystemFailure,
        DeclinePostOffline,
        DeclineAddTerminal,
        CommError,
        Completed,
        ErrorSent,
        ExceptionEncountered,
        GatewayError,
        Good,
        HostRequestFailed,
        NoResponseReceived,
        Offline,
        OfflineDeclined,
        OnlineForced,
        Processed,
        QuickChip,
        RequestError,
        SourceSystemError,
        UnableToGoOnline,
        Unknown,
        TransactionCompleted,
        TransactionAborted,
        TransactionFailed,
        Error,
        CompletedWithError,
        QuickChipDataAvailable
    }
}
