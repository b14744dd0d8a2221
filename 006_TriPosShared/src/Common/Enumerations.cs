/*
 * Shared enumerations name the values passed between the API, pin pad drivers, local storage,
 * logging and receipts: prompt and input formats, processors, entry modes, transaction and payment
 * types, flow and offline results, signature handling and device types. Many enums give explicit
 * numbers to their first members and let each later member take the next integer by position.
 * Inserting or reordering a member above the end therefore changes the number of every member
 * after it. Where values are stored or sent as integers, new members must go at the end to keep
 * existing numbers stable. An unset enum field holds 0, which in most of these enums is the first
 * member.
 */
using System;
using System.ComponentModel;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// No member has an explicit value, so Tip is 0 and is the default, and each number follows
    /// declaration order. The numbers differ from SupportedFleetPrompts: Odometer is 10 here but 1
    /// there, so casting an int from one enum to the other yields a different prompt.
    /// </summary>
    public enum InputPromptType
    {
        Tip,
        Cashback,
        Amount,
        Zip,
        Phone,
        EasyPayCode,
        Data,
        ServerId,
        CheckNumber,
        TableNumber,
        Odometer,
        VehicleID,
        DriverID,
        IDNumber,
        JobNumber,
        DriverLicenseNumber,
        DepartmentNumber,
        VehicleNumber,
        UserID,
        TripNumber,
        DriverLicenseState,
        TrailerNumber,
        VoyagerID,
        PONumber,
        EmployeeNumber,
        AdditionalPromptedData1,
        AdditionalPromptedData2,

        /// <summary>
        /// Numbering continues without a break, so Auth is 27, right after AdditionalPromptedData2
        /// at 26. Pairs such as Tip and TipAmount, or Zip and ZipCode, are separate values, so a
        /// comparison against one never matches the other.
        /// </summary>
        Auth,
        CashbackAmount,
        CashierNumber,
        CustomParameter1,
        CustomParameter2,
        CustomParameter3,
        CustomerCode,
        DebitCardBalanceInquiry,
        EasyPay,
        EnterAccount,
        EnterAmount,
        EnterCashBack,
        EnterPin,
        EnterTip,
        EnterZipCode,
        ExtraCharge,
        LaneNumber,
        LodgingCustomParameter1,
        LodgingCustomParameter2,
        LodgingCustomParameter3,
        LodgingCustomParameter4,
        LodgingCustomParameter5,
        LodgingCustomParameter6,
        PostalCode,
        RetailCustomParameter1,
        RetailCustomParameter2,
        RetailCustomParameter3,
        RetailCustomParameter4,
        RetailCustomParameter5,
        RetailCustomParameter6,
        RetailCustomParameter7,
        RetailCustomParameter8,
        RetailCustomParameter9,
        TelephoneNumber,
        TipAmount,
        TransactionAmount,
        UnitNumber,
        UserIdNumber,
        Vin,
        ZipCode,
    }

    /// <summary>
    /// None is 0 and the default. The trailing comments on 1 to 3 show sample formatted output for
    /// each amount style.
    /// </summary>
    public enum InputFormatType
    {
        None                            = 0,
        AmountWithComma                 = 1,   // 1,234
        AmountWithDollarComma           = 2,   // $1,234
        AmountWithDollarCommaDecimal    = 3,   // $1,234.56
        PhoneWithAreaCodeSeparatorAndDashes = 4,
        AllowLeadingZero                = 5,
        NumericOnly                     = 6,

        /// <summary>
        /// AlphaNumeric takes 7, the next number after NumericOnly = 6, and the block runs on to
        /// PostalCode at 22.
        /// </summary>
        AlphaNumeric,
        Amount,
        CommaPeriod,
        Date,
        DollarSignComma,
        DollarSignCommaPeriod,
        Dynamic,
        EasyPay,
        FourDigit,
        IdNumber,
        Manual,
        NineDigit,
        Numeric,
        NumericOrAlpha,
        Phone,
        PostalCode,
    }

    /// <summary>
    /// NA is 0, so an unset format reads as NA and not as Default, which is 3.
    /// </summary>
    public enum PrintFormat
    {
        NA,                     // For not applicable
        Html,
        IngenicoRba,
        Default,

        Line,
        Text,
        Unlimited,
        Xml,
    }

    public enum ProcessorName
    {
        /// <summary>
        /// This one is for initializing an ApiRequest so that the API won't auto-populate
        /// a default value everywhere. In other words, if the caller doesn't set the 
        /// Processor, and the Processor stays Unknown, the API will fill this value in for you
        /// since the default value is the Value of the Enumeration.
        /// </summary>
        Unknown         = 0,

        Gallaria          = 1,
        GallariaPws       = 2,
        GallariaStoreCard = 3,
        GallariaEws       = 4,
        FDCNashville    = 5,
        FDCGift         = 6,
        FDCCanada       = 7,
        Paymentech      = 8,
        Global          = 9,
        TSYS            = 10,
        Paymetric       = 11,
        GallariaCanada    = 12,

        /// <summary>
        /// Chase follows GallariaCanada = 12 and so is 13, with Chase_Canada at 14, running to
        /// Worldpay at 34. The Default member here is 16 and is a different value from Unknown, the
        /// zero default.
        /// </summary>
        Chase,
        Chase_Canada,
        Creditcall,
        Default,
        Elavon,
        Express,
        Fdms,
        FdmsPromptPay,
        Fortis,
        FreedomPay,
        GallariaCert,
        GlobalPayment,
        Moneris,
        Nashville,
        NotSupported,
        PlugAndPay,
        Propel,
        Quarevo,
        RBS,
        Unimatrix,
        WelsavoLite,
        Worldpay,
    }

    public enum SubmissionType
    {
        /// <summary>
        /// NotUsed is 0 and the default. Resubmission = 3 is the same number it would get by
        /// position, so ReAuthorization is 4, DelayedCharges 5 and NoShow 6.
        /// </summary>
        NotUsed = 0,
        Initial,
        Subsequent,
        Resubmission = 3,
        ReAuthorization,
        DelayedCharges,
        NoShow
    }

    /// <summary>
    /// Every member carries an explicit code, and the codes have gaps: nothing is 6, and after 7
    /// they jump to 79 through 95. The values therefore cannot be walked as a contiguous range.
    /// </summary>
    public enum PointOfServiceEntryMode
    {
        Unknown = 0,
        ManualEntry = 1,
        MagneticStripe = 2,
        BarCode = 3,
        Ocr = 4,
        ChipCard = 5,
        SwipedMicr = 7,
        ContactlessChipCard = 7,
        FallbackChipVoiceAuthorization = 79,
        FallbackChipMagneticStripe = 80,
        Rfid = 85,
        MagneticStripeIntact = 90,
        ContactlessMagneticStripe = 91,
        Biometrics = 94,
        ChipCardCvvUnreliable = 95
    }

    public enum StoredTransactionState
    {
        /// <summary>
        /// Stored is 0, so a record whose state was never set reads as Stored. Active is 5 and
        /// SentToAcquirer is 6.
        /// </summary>
        Stored = 0,
        Processing = 1,
        Processed = 2,
        Error = 3,
        Deleted = 4,

        Active,
        SentToAcquirer,
    }

    /// <summary>
    /// Up is -1 and Down is 0, so an unset direction means Down. Insert is 1 and NotApplicable is
    /// 2.
    /// </summary>
    public enum ScrollingDirection
    {
        Up = -1,
        Down = 0,
        /// <summary>
        /// When a new message arrives, take the top message and display it,
        /// and put the new message directly underneath it.
        /// </summary>
        Insert,

        NotApplicable,
    }

    /// <summary>
    /// NoPreference is 0 and is the default for an unset field.
    /// </summary>
    public enum PreferredAid
    {
        NoPreference = 0,
        PreferUSCommonDebitAid = 1,
        PreferGlobalDebitAID = 2
    }

    public enum RecurringPaymentType
    {
        /// <summary>
        /// All values are explicit from 0 to 4, and NotUsed is the default.
        /// </summary>
        NotUsed = 0,
        Recurring = 1,
        Installment = 2,
        CardHolderInitiated = 3,
        CredentialsOnFile = 4
    }

    public enum SecurityCodeNotPresentReason
    {
        /// <summary>
        /// Default is 0 and is kept apart from Provided, which is 1. Each number matches the quoted
        /// indicator in its comment, so casting to int gives that digit directly, for example
        /// NotOnCard gives 9. Nothing uses 4 through 8.
        /// </summary>
        Default = 0,
        /// <summary>
        /// "1" = Value provided
        /// Use when all correct data is provided
        /// </summary>
        Provided = 1,
        /// <summary>
        /// "2" = Value NOT provided
        /// Use when correct data was not obtained because of some
        /// external reason, but where the merchant intended to take
        /// it. This indicator code value is used when the request is
        /// not a retry but is the initial attempt by the merchant to
        /// obtain a valid CVV2/AVS verification.
        /// </summary>
        NotProvided = 2,

        /// <summary>
        /// "3" = Value present but deemed illegible by the merchant 
        /// </summary>
        Illegible = 3,

        /// <summary>
        /// "9" = Cardholder states there is no value on the card
        /// </summary>
        NotOnCard = 9,
    }

    /// <summary>
    /// Members are numbered in bands that follow their name prefixes. 1 and 2 are the basic states,
    /// 100 to 103 are the SignatureRequired cases, and 200 to 204 are the SignatureNotRequired
    /// cases, with 203 left unused.
    /// </summary>
    public enum SignatureStatusCodeDto
    {
        Unknown = 0,
        
        SignatureRequired = 1,

        SignaturePresent = 2,

        SignatureRequiredCancelledByCardholder = 100,

        SignatureRequiredNotSupportedByPinPad = 101,

        SignatureRequiredPinPadError = 102,

        SignatureRequiredButPromptSuppressedByMerchant = 103,

        SignatureNotRequiredByThresholdAmount = 200,

        SignatureNotRequiredByPaymentType = 201,

        SignatureNotRequiredByTransactionType = 202,

        SignatureNotRequiredByUnattendedPinPad = 204
    }

    public enum TerminalType
    {
        /// <summary>
        /// Unknown is 0 and the default. The rest take 1 to 6 in order, ending with Voice at 6.
        /// </summary>
        Unknown = 0,
        PointOfSale,
        ECommerce,
        Moto,
        FuelPump,
        Atm,
        Voice
    }

    public enum TransactionType
    {
        /// <summary>
        /// Unknown is 0 and the default, and the first block runs by position to TransactionQuery
        /// at 32. None and Undefined, declared further down, are separate non-zero values, so a
        /// check against Unknown alone does not catch them.
        /// </summary>
        Unknown = 0,
        CardRead,
        Authorization,
        Capture,
        IncrementalAuthorization,
        Sale,
        ForcePost,
        Refund,
        SaleAdjustment,
        RefundAdjustment,
        Reversal,
        PartialReversal,
        SystemReversal,
        CreateToken,
        CreatePaymetricTokenByTransId,
        CreatePaymetricToken,
        UpdateToken,
        DeleteToken,
        BinQuery,
        Echo,
        Activate,
        BalanceInquiry,
        Reload,
        Unload,
        BalanceTransfer,
        Close,
        AuthorizationCompletion,
        Report,
        Void,
        TransactionUpdate,
        EbtVoucher,
        Return,
        TransactionQuery,

        /// <summary>
        /// AVSOnly continues at 33, and each later member takes the next number in alphabetical
        /// order of declaration.
        /// </summary>
        AVSOnly,
        AccountRefund,
        AddCard,
        AddToken,
        AddValue,
        AtomicPreAuth,
        AuthorizationHold,
        Balance,
        BalanceCredit,
        BalanceDebit,
        BalanceInquiryRedeemable,
        BalanceQuery,
        CardForce,
        CardSale,
        CashBenefitRefund,
        CashOut,
        Charge,
        ChipRefund,
        Completion,
        CreatePaymentAccount,
        Credit,
        CreditAuthorization,
        CreditReturn,
        CreditSale,
        CscValidation,
        Debit,
        DebitReturn,
        DebitSale,
        EbtCashBenefit,
        EbtReturn,
        EbtSale,
        EmvAuthorize,
        EmvCredit,
        EmvCreditPreAuth,
        EmvRefund,
        EmvReturnRefund,
        Force,
        ForceCardCertificateRefreshNoPayment,
        FullCashBenefits,
        FullService,
        GiftActivate,
        GiftBalanceQuery,
        GiftCardActivate,
        GiftCardActivation,
        GiftCardBalanceTransfer,
        GiftCardClose,
        GiftCardQueryBalance,
        GiftCardReload,
        GiftCardUnload,
        HealthCheck,
        IdentifyFsaCard,
        IdentifySaleFsaCard,
        Leased,
        ManualCardDataEntry,
        ManualLater,
        MatchedRefund,
        None,
        PartialApproval,
        PartialRefund,
        PaymentAccountCreate,
        PaymentAccountUpdate,
        PinInquiry,
        PreAuth,
        PreAuthCapture,
        PreAuthorization,
        PreAuthorize,
        PriorAuthSale,
        PriorSaleRefund,
        QuickChip,
        QuickCredit,
        ReversalAuthorization,
        ReversalAuthorizationCompletion,
        StandAloneBalance,
        TipForward,
        Token,
        TokenCreate,
        TokenCreateWithTransId,
        TokenUpdate,
        Undefined,
        UnmatchedRefund,
        Update,
        UpdatePaymentAccount,
        VoidPreAuthCapture,
    }

    public enum PaymentType
    {
        /// <summary>
        /// None is 0 and the default, and Credit is 1. Undefined, Unknown and Unspecified appear
        /// later as distinct non-zero values.
        /// </summary>
        None,
        Credit,
        Debit,
        Gift,
        Ebt,

        CaptureVariations,
        Cash,
        DebitOrCredit,
        Discover,
        Loyalty,
        PrivateLabel,
        Refund,
        SalesCredit,
        SalesDebit,
        StoreCard,
        StoredValueCard,
        Undefined,
        Unknown,
        Unspecified,
    }

    public enum PrintResult
    {
        /// <summary>
        /// PrintSuccess is 0, so an unset result reads as a success. Success and OK, declared
        /// later, are different values from it.
        /// </summary>
        PrintSuccess,
        PrintFailure,
        NoPrinter,
        InvalidPrintDataFormat,
        OutOfPaper,
        PrintProblem,

        Default,
        Done,
        InvalidData,
        NoInformation,
        NotOK,
        OK,
        Success,
    }

    /// <summary>
    /// PerRequest is 0 and is the default mode. CreditOnly continues at 2.
    /// </summary>
    public enum StoreForwardModeDto
    {
        /// <summary>
        /// Stores a transaction locally without trying to submit it.
        /// </summary>
        PerRequest = 0,
        /// <summary>
        /// Attemptes to submit a transaction automatically, and if 
        /// the transaction cannot be submitted then the transaction
        /// is stored for later submission.
        /// </summary>
        Automatic = 1,

        CreditOnly,
        DebitToCredit,
        EnableStoreAndForward,
    }

    public enum UpdateType
    {
        /// <summary>
        /// EmvTags starts at 1 and Update is 2. No member is 0, so an unset UpdateType matches no
        /// name and its ToString() is "0".
        /// </summary>
        EmvTags = 1,

        Update,
    }

    /// <summary>
    /// The DescriptionAttribute from System.ComponentModel attaches a short code string that
    /// reflection can read. English is 0, French 1 and Spanish 2.
    /// </summary>
    public enum LanguageCode
    {
        [Description("en")]
        English,
        [Description("fr")]
        French,
        [Description("es")]
        Spanish,

        /// <summary>
        /// EnglishUs (3) and FrenchCanadian (4) carry no DescriptionAttribute, so a lookup of that
        /// attribute finds nothing for them.
        /// </summary>
        EnglishUs,
        FrenchCanadian,
    }

    /// <summary>
    /// The first block is numbered in hex, from 0x0 to 0x25 (37), and grouped by the inline
    /// comments. None, at 0, is the default.
    /// </summary>
    public enum TransactionFlowStatus
    {
        None = 0x0,
        //API Status. Map to ApiStatusDto.
        Success = 0x1,
        Declined = 0x2,
        Approved = 0x3,
        Restart = 0x4,
        Failed = 0x5,
        HostError = 0x6,
        Timeout = 0x7,
        FailedVerification = 0x8,
        CardError = 0x9,
        UnknownCard = 0xa,
        UnsupportedCard = 0xb,
        DeviceError = 0xc,
        Cancelled = 0xd,
        

        //Chip card status
        ChipError = 0xe,
        PinPadError = 0xf,
        PinPadTimeout = 0x10,
        ChipReaderError = 0x11,
        UseChipReader = 0x12,
        UseMagneticStripe = 0x13,
        CardRemoved = 0x14,
        CardBlocked = 0x15,
        CardNotSupported = 0x16,
        BadCard = 0x17,
        CandidateListEmpty = 0x18,
        IssuerAuthenticationFailed =  0x19,
        CardDataEncryptionNotEnabled = 0x1A,
        InvalidLane = 0x1B,
        SwipedCardIsChipCapable = 0x1C,
        ApprovedByMerchant = 0x1D,
        ApprovedExceptCashback = 0x1E,
        ApplicationBlocked = 0x1F,
        PreReadSuccessful = 0x20,

        //Contact- less card status
        ContactlessMsdDisabled = 0x21,
        ContactlessEmvDisabled = 0x22,
        ContactlessMsdNotSupported = 0x23,
        //Deprecated. Use TransactionFlowStatus.Cancelled instead.
        ProgrammaticallyCancelled = 0x24,
        DCCRequested = 0x25,

        /// <summary>
        /// Aborted continues at 0x26 (38), and the rest follow by position. The Unknown member near
        /// the end is therefore a large non-zero value and not the default. Similar names such as
        /// Cancelled, CancelledByUser and TransactionCancelled are all distinct values.
        /// </summary>
        Aborted,
        AskUserToTapSwipeOrInsertCard,
        BadRequest,
        CancelRequested,
        CancelledByCardholder,
        CancelledByUser,
        CardInsertedRemoved,
        CardReadError,
        CardSwipeAgain,
        CommError,
        Completed,
        CompletedWithError,
        ConnectionError,
        ContactChipAgain,
        ContactlessEmvNotSupported,
        DeclineAddTerminal,
        DeclinePostOffline,
        DeclinedEMV,
        DeviceFileCancel,
        DeviceFileTimeout,
        DeviceResponseTimeout,
        DeviceSwappingFailed,
        DeviceTimeout,
        Duplicate,
        DynamicCurrencyConversionInitiateTransaction,
        EmvApplicationNotSupported,
        EmvCardholderStopped,
        EmvChipCommunicationError,
        EmvChipDataError,
        EmvChipRead,
        EmvCouldNotReadCard,
        EmvNoApplicationMatched,
        Error,
        ErrorSent,
        ExceptionEncountered,
        ExcessiveInteracComm,
        FailedDeviceConnection,
        FailedDeviceToHostConnection,
        FailedRestart,
        FallbackChipErrorAidNotAccepted,
        FallbackChipErrorCardMalfunction,
        FallbackChipErrorFailToSelectApplication,
        FallbackChipErrorServiceNotAllowed,
        FallbackChipErrorUnrecognizedTransacrionCertificate,
        FallbackContactlessChipError,
        FallbackToKeyedEntry,
        FlowError,
        FlowVectorError,
        GatewayError,
        GeneralCardReadError,
        GetSignatureAllowDeclineNotSupported,
        GetSignatureCancelled,
        GetSignatureInProgress,
        Good,
        HostRequestFailed,
        Idle,
        InternalError,
        InvalidCard,
        InvalidCardForService,
        InvalidInput,
        InvalidReadRetry,
        InvalidStateError,
        LaneNotConfiguredForDebitTransactions,
        LocalError,
        MissingCardData,
        ModelAndDriverMismatch,
        MsdApplicationBlocked,
        MsdNotAllowed,
        NoHostResponse,
        NoResponseFromHostControl,
        NoResponseReceived,
        NonfinancialCard,
        NotAllowed,
        NotSupported,
        Offline,
        OfflineApproved,
        OfflineDeclined,
        OnlineForced,
        PartialTransactionSuccess,
        Pending,
        PendingOfflineProcessing,
        PinPadDeclinedPaymentMethod,
        PinPadFailureStateOrCommandFailure,
        PinPadNotConnected,
        PinPadReturnedFailureState,
        PinPadTerminatedTransaction,
        PinpadConnectionLost,
        Processed,
        ProcessorError,
        QuickChip,
        QuickChipAndFleetFeatureNotAllowed,
        QuickChipCancelled,
        RequestCanceled,
        RequestError,
        RequestTimeout,
        ResponseTimeout,
        SignatureCancelled,
        SignatureEntryCancelled,
        SourceSystemError,
        Successful,
        SwipedCardNotSupported,
        SystemFailure,
        TransactionAborted,
        TransactionCancelled,
        TransactionCompleted,
        TransactionFailed,
        TransactionRequestCancelled,
        TryAnotherInterface,
        UnableToGoOnline,
        UnattendedDeviceDoesNotAllowFallback,
        Unexpected,
        Unknown,
        UnsupportedPaymentType,
        WaitingForCurrencySelection,
        CardDataCollectedPendingApproval,
        InitiatingTransaction,
        Swiped,
        ApprovedByConfig,
        HostUnreachable,
        QuickChipDataAvailable,
    };

    public enum OfflineProcessingResult
    {
        /// <summary>
        /// None is 0 and the default, and the first block runs 0 to 4. Approval starts the next
        /// block at 5, and Approved, ApprovedOffline and Approval are three different values.
        /// </summary>
        None,
        ContinueOnline,
        ApprovedOffline,
        DeclinedOffline,
        Error,

        Approval,
        ApproveLocally,
        ApproveNoSignature,
        Approved,
        ApprovedOfflineByCard,
        ApprovedUserResponded,
        Approved_Switch_OK,
        Cancelled,
        Completed,
        Decline,
        DeclineLocally,
        Declined,
        DeclinedOnline,
        Failed,
        NotApplicable,
        NotCompleted,
        NotRequired,
        NotUsed,
        Ok,
        OnlineRequested,
        PerformingOnlineProcessing,
        PinPadDeviceExceptionAfterHostResponse,
        PinPadInputError,
        QueueForLater,
        RejectUserResponded,
        RelaxApprovalOffline,
        SignatureLimitExceeded,
        SignatureRejected,
        Stand_in,
        Successful,
        TechnicalFault,
        Unsuccessful,
    }

    public enum TransactionDataSignaturePromptOptionDto
    {
        /// <summary>
        /// None = -1 pushes Always down to 0, so an unset option is Always, not None. Never is 1,
        /// UseThreshold 2 and Auto 3.
        /// </summary>
        None = -1,
        Always,
        Never,
        UseThreshold,

        Auto,
        Prompt,
        UseMarketCodeDescription,
        UseMarketCodeDescriptionAllOrNone,
        UseMarketCodeDescriptionForPreAuthOnly,
    }

    public enum SignatureFormat
    {
        /// <summary>
        /// PointsLittleEndian is 0 and the default, and the explicit block runs 0 to 2. Ascii
        /// continues at 3.
        /// </summary>
        PointsLittleEndian = 0,
        PointsBigEndian = 1,

        /// <summary>
        /// Topaz's desired format
        /// </summary>
        Ascii3Byte = 2,

        Ascii,
        BinaryVectorData,
        Bitmap8BitGreyscale,
        Bmp,
        DataAsImage,
        SignatureBasedOnPinPadCapability,
        TIFF,
        Topaz,
        TopazSigString,
    }

    public enum ReceiptType
    {
        /// <summary>
        /// Sale is 0, so an unset receipt type reads as Sale.
        /// </summary>
        Sale = 0,
        Refund = 1,
        Void = 2,
        Authorization = 3
    }

    public enum ReceiptCopyType
    {
        /// <summary>
        /// Merchant is 0, so an unset copy type reads as Merchant rather than None, which is 2.
        /// </summary>
        Merchant = 0,
        Customer = 1,
        None = 2
    }

    public enum SupportedFleetPrompts
    {
        /// <summary>
        /// None is 0, and the prompts that follow take 1 to 18 in declaration order. Department
        /// continues at 19.
        /// </summary>
        None = 0,
        Odometer,
        VehicleID,
        DriverID,
        IDNumber,
        JobNumber,
        TripNumber,
        DriverLicenceNumber,
        DriverLicenseSate,
        TrailerNumber,
        UserID,
        Data,
        DepartmentNumber,
        VehicleNumber,
        VoyagerID,
        PONumber,
        EmployeeNumber,
        AdditionalPromptedData1,
        AdditionalPromptedData2,

        Department,
        DriverIdNumber,
        DriverLicense,
        DriverNumber,
        FleetData,
        FleetDriverName,
        GallonsOfDEFAdded,
        HourMeter,
        Hubometer,
        MastercardPromptForHubometerReading,
        MastercardPromptForVehicleOdometerReading,
        OdometerReading,
        PromptForDepartmentNumber,
        PromptForJobNumber,
        PromptForMileage,
        PromptForServiceType,
        RefATankID,
        RefBTankID,
        SiteNumber,
        Trip,
    }

    public enum PinPadType
    {
        /// <summary>
        /// Null is 0 and the default, so an unset pin pad type is Null and not Unknown. Unknown
        /// falls at 14 by position.
        /// </summary>
        Null,
        VeriFoneXpi,
        VeriFoneCXpi,
        VeriFoneFormAgent,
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
        ConnectionTestApplicationSimulator,
        IngenicoUpp,
        TriPosMobile,
        PinDebit,
        ClosedLoopGift,
        FinancialCardReadCredit,
        NullDoesNotSupportSignature,
        NullReturnsContactlessMsd,
        NullReturnsEncryptedContactlessMsd,
        VirtualNoOp,
        Verifone,
        Ingenico,
        Pax,
        Hypercom,
        Telium,
        Serial,
        USBSerial,
        Verix,
        VerixV,
        Demo,

        IngenicoMoby5500UserProgrammed,
        IngenicoUppApplicationProgrammed,
        Lane6000,
        Lane7000,
        SXXA,
        UUPD8,
        V400c,
        VX520,
        VX805,
        VXE,
        VerifoneSapheIpp320,
        VerifoneSapheIpp350,
        VerifoneXpiFormAgent,
        XPI,
    }

    public enum QuickChipStep
    {
        /// <summary>
        /// PreRead is 0 and the default, and the explicit steps run 0 to 3. Final continues at 4.
        /// </summary>
        PreRead = 0,
        QuickChip = 1,
        IsQuickChipEnabledInConfig = 2,
        Error = 3,

        Final,
        ForceOnline,
        Initialize,
        NoChipDataArrived,
        PostRead,
        Tokenization,
    }

    public enum QuickChipTransactionType
    {
        /// <summary>
        /// None is 0 and the default, and VoiceAuth is 5 by position.
        /// </summary>
        None,
        Sale,
        Authorization,
        Capture,
        Refund,

        VoiceAuth,
    }
}
