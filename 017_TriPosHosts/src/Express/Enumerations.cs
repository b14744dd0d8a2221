using System;
using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Enumeration: AutoRentalAuditAdjustmentCode
    /// </summary>
    [XmlType("AutoRentalAuditAdjustmentCode")]
    public enum AutoRentalAuditAdjustmentCode
    {
        /// <summary>
        /// The no adjustments
        /// </summary>
        NoAdjustments = 0,
        /// <summary>
        /// The multiple adjustments
        /// </summary>
        MultipleAdjustments = 1,
        /// <summary>
        /// The one adjustment cardmember notified
        /// </summary>
        OneAdjustmentCardmemberNotified = 2,
        /// <summary>
        /// The one adjustment cardmember not notified
        /// </summary>
        OneAdjustmentCardmemberNotNotified = 3
    }

    /// <summary>
    /// Enumeration: AutoRentalDistanceUnit
    /// </summary>
    [XmlType("AutoRentalDistanceUnit")]
    public enum AutoRentalDistanceUnit
    {
        /// <summary>
        /// The unused
        /// </summary>
        Unused = 0,
        /// <summary>
        /// The miles
        /// </summary>
        Miles = 1,
        /// <summary>
        /// The kilometers
        /// </summary>
        Kilometers = 2
    }

    /// <summary>
    /// Enumeration: AutoRentalNoShowIndicator
    /// </summary>
    [XmlType("AutoRentalNoShowIndicator")]
    public enum AutoRentalNoShowIndicator
    {
        /// <summary>
        /// The not applicable
        /// </summary>
        NotApplicable = 0,
        /// <summary>
        /// The no show
        /// </summary>
        NoShow = 1
    }

    /// <summary>
    /// Enumeration: AutoRentalVehicleClassCode
    /// </summary>
    [XmlType("AutoRentalVehicleClassCode")]
    public enum AutoRentalVehicleClassCode
    {
        /// <summary>
        /// The unused
        /// </summary>
        Unused = 0,
        /// <summary>
        /// The mini
        /// </summary>
        Mini = 1,
        /// <summary>
        /// The subcompact
        /// </summary>
        Subcompact = 2,
        /// <summary>
        /// The economy
        /// </summary>
        Economy = 3,
        /// <summary>
        /// The compact
        /// </summary>
        Compact = 4,
        /// <summary>
        /// The midsize
        /// </summary>
        Midsize = 5,
        /// <summary>
        /// The intermediate
        /// </summary>
        Intermediate = 6,
        /// <summary>
        /// The standard
        /// </summary>
        Standard = 7,
        /// <summary>
        /// The fullsize
        /// </summary>
        Fullsize = 8,
        /// <summary>
        /// The luxury
        /// </summary>
        Luxury = 9,
        /// <summary>
        /// The premium
        /// </summary>
        Premium = 10,
        /// <summary>
        /// The minivan
        /// </summary>
        Minivan = 11,
        /// <summary>
        /// The van12 passenger
        /// </summary>
        Van12Passenger = 12,
        /// <summary>
        /// The moving van
        /// </summary>
        MovingVan = 13,
        /// <summary>
        /// The van15 passenger
        /// </summary>
        Van15Passenger = 14,
        /// <summary>
        /// The cargo van
        /// </summary>
        CargoVan = 15,
        /// <summary>
        /// The truck12 foot
        /// </summary>
        Truck12Foot = 16,
        /// <summary>
        /// The truck20 foot
        /// </summary>
        Truck20Foot = 17,
        /// <summary>
        /// The truck24 foot
        /// </summary>
        Truck24Foot = 18,
        /// <summary>
        /// The truck26 foot
        /// </summary>
        Truck26Foot = 19,
        /// <summary>
        /// The moped
        /// </summary>
        Moped = 20,
        /// <summary>
        /// The stretch
        /// </summary>
        Stretch = 21,
        /// <summary>
        /// The regular
        /// </summary>
        Regular = 22,
        /// <summary>
        /// The unique
        /// </summary>
        Unique = 23,
        /// <summary>
        /// The exotic
        /// </summary>
        Exotic = 24,
        /// <summary>
        /// The truck small medium
        /// </summary>
        TruckSmallMedium = 25,
        /// <summary>
        /// The truck large
        /// </summary>
        TruckLarge = 26,
        /// <summary>
        /// The SUVSmall
        /// </summary>
        SUVSmall = 27,
        /// <summary>
        /// The SUVMedium
        /// </summary>
        SUVMedium = 28,
        /// <summary>
        /// The SUVLarge
        /// </summary>
        SUVLarge = 29,
        /// <summary>
        /// The SUVExotic
        /// </summary>
        SUVExotic = 30,
        /// <summary>
        /// The four wheel drive
        /// </summary>
        FourWheelDrive = 31,
        /// <summary>
        /// The special
        /// </summary>
        Special = 32,
        /// <summary>
        /// The miscellaneous
        /// </summary>
        Miscellaneous = 33
    }

    /// <summary>
    /// Enumeration: BatchCloseType
    /// </summary>
    [XmlType("BatchCloseType")]
    public enum BatchCloseType
    {
        /// <summary>
        /// The regular
        /// </summary>
        Regular = 0,
        /// <summary>
        /// The force
        /// </summary>
        Force = 1
    }

    /// <summary>
    /// Enumeration: BatchGroupingCode
    /// </summary>
    [XmlType("BatchGroupingCode")]
    public enum BatchGroupingCode
    {
        /// <summary>
        /// The full
        /// </summary>
        Full = 0,
        /// <summary>
        /// The single
        /// </summary>
        Single = 1
    }

    /// <summary>
    /// Enumeration: BatchIndexCode
    /// </summary>
    [XmlType("BatchIndexCode")]
    public enum BatchIndexCode
    {
        /// <summary>
        /// The current
        /// </summary>
        Current = 0,
        /// <summary>
        /// The first previous
        /// </summary>
        FirstPrevious = 1
    }

    /// <summary>
    /// Enumeration: BatchQueryType
    /// </summary>
    [XmlType("BatchQueryType")]
    public enum BatchQueryType
    {
        /// <summary>
        /// The total
        /// </summary>
        Total = 0,
        /// <summary>
        /// The item
        /// </summary>
        Item = 1
    }

    /// <summary>
    /// Enumeration: BinTypeCode
    /// </summary>
    [XmlType("BinTypeCode")]
    public enum BinTypeCode
    {
        /// <summary>
        /// The not found
        /// </summary>
        NotFound = 0,
        /// <summary>
        /// The debit
        /// </summary>
        Debit = 1,
        /// <summary>
        /// The health care
        /// </summary>
        HealthCare = 2,
        /// <summary>
        /// The commercial
        /// </summary>
        Commercial = 3,
        /// <summary>
        /// The other
        /// </summary>
        Other = 4,
        /// <summary>
        /// The prepaid debit
        /// </summary>
        PrepaidDebit = 5
    }

    /// <summary>
    /// Enumeration: BooleanType
    /// </summary>
    [XmlType("BooleanType")]
    public enum BooleanType
    {
        /// <summary>
        /// The null
        /// </summary>
        Null = -1,
        /// <summary>
        /// The false
        /// </summary>
        False = 0,
        /// <summary>
        /// The true
        /// </summary>
        True = 1
    }

    /// <summary>
    /// Enumeration: CardEncryptedFormat
    /// </summary>
    [XmlType("CardEncryptedFormat")]
    public enum CardEncryptedFormat
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The format1
        /// </summary>
        Format1 = 1,
        /// <summary>
        /// The format2
        /// </summary>
        Format2 = 2,
        /// <summary>
        /// The format3
        /// </summary>
        Format3 = 3,
        /// <summary>
        /// The format4
        /// </summary>
        Format4 = 4,
        /// <summary>
        /// The format5
        /// </summary>
        Format5 = 5,
        /// <summary>
        /// The format6
        /// </summary>
        Format6 = 6,
        /// <summary>
        /// The format7
        /// </summary>
        Format7 = 7,
        /// <summary>
        /// The format9
        /// </summary>
        Format9 = 9
    }

    /// <summary>
    /// Enumeration: DemandDepositAccountCheckType
    /// </summary>
    [XmlType("DemandDepositAccountCheckType")]
    public enum DemandDepositAccountCheckType
    {
        /// <summary>
        /// The personal
        /// </summary>
        Personal = 0,
        /// <summary>
        /// The business
        /// </summary>
        Business = 1
    }

    /// <summary>
    /// Enumeration: DemandDepositAccountDdaAcountType
    /// </summary>
    [XmlType("DemandDepositAccountDdaAcountType")]
    public enum DemandDepositAccountDdaAcountType
    {
        /// <summary>
        /// The checking
        /// </summary>
        Checking = 0,
        /// <summary>
        /// The savings
        /// </summary>
        Savings = 1
    }

    /// <summary>
    /// Enumeration: EncryptedEmvFormat
    /// </summary>
    [XmlType("EncryptedEmvFormat")]
    public enum EncryptedEmvFormat
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The format1
        /// </summary>
        Format1 = 1,
        /// <summary>
        /// The format2
        /// </summary>
        Format2 = 2,
        /// <summary>
        /// The format3
        /// </summary>
        Format3 = 3
    }

    /// <summary>
    /// Enumeration: ErrorCode
    /// </summary>
    [XmlType("ErrorCode")]
    public enum ExpressErrorCode
    {
        /// <summary>
        /// The none
        /// </summary>
        None = 0,
        /// <summary>
        /// The in progress
        /// </summary>
        InProgress = 1,
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown = 2,
        /// <summary>
        /// The reversed
        /// </summary>
        Reversed = 3,
        /// <summary>
        /// The needs reversal
        /// </summary>
        NeedsReversal = 4,
        /// <summary>
        /// The serialize deserialize error
        /// </summary>
        SerializeDeserializeError = 5,
        /// <summary>
        /// The send receive error
        /// </summary>
        SendReceiveError = 6,
        /// <summary>
        /// The status code error
        /// </summary>
        StatusCodeError = 7,
        /// <summary>
        /// The decode error
        /// </summary>
        DecodeError = 8,
        /// <summary>
        /// The hosted payments cancelled
        /// </summary>
        HostedPaymentsCancelled = 9,
        /// <summary>
        /// The hosted payments error
        /// </summary>
        HostedPaymentsError = 10,
        /// <summary>
        /// The processor communication error
        /// </summary>
        ProcessorCommunicationError = 11
    }

    /// <summary>
    /// Enumeration: HealthcareAmountSign
    /// </summary>
    [XmlType("HealthcareAmountSign")]
    public enum HealthcareAmountSign
    {
        /// <summary>
        /// The positive
        /// </summary>
        AmountSignPositive = 0,
        /// <summary>
        /// The negative
        /// </summary>
        AmountSignNegative = 1
    }

    /// <summary>
    /// Enumeration: HealthcareAmountType
    /// </summary>
    [XmlType("HealthcareAmountType")]
    public enum HealthcareAmountType
    {
        /// <summary>
        /// The ledger balance
        /// </summary>
        AmountTypeLedgerBalance = 0,
        /// <summary>
        /// The available balance
        /// </summary>
        AmountTypeAvailableBalance = 1,
        /// <summary>
        /// The healthcare
        /// </summary>
        AmountTypeHealthcare = 2,
        /// <summary>
        /// The transit
        /// </summary>
        AmountTypeTransit = 3,
        /// <summary>
        /// The copayment
        /// </summary>
        AmountTypeCopayment = 4,
        /// <summary>
        /// The original amount
        /// </summary>
        AmountTypeOriginalAmount = 5,
        /// <summary>
        /// The partial authorized amount
        /// </summary>
        AmountTypePartialAuthorizedAmount = 6,
        /// <summary>
        /// The prescription
        /// </summary>
        AmountTypePrescription = 7,
        /// <summary>
        /// The vision
        /// </summary>
        AmountTypeVision = 8,
        /// <summary>
        /// The clinic
        /// </summary>
        AmountTypeClinic = 9,
        /// <summary>
        /// The dental
        /// </summary>
        AmountTypeDental = 10,
        /// <summary>
        /// The cash over
        /// </summary>
        AmountTypeCashOver = 11,
        /// <summary>
        /// The original cash over
        /// </summary>
        AmountTypeOriginalCashOver = 12

    }

    /// <summary>
    /// Enumeration: HelthcareAccountType
    /// </summary>
    [XmlType("HelthcareAccountType")]
    public enum HelthcareAccountType
    {
        /// <summary>
        /// The not specified
        /// </summary>
        NotSpecified = 0,
        /// <summary>
        /// The savings
        /// </summary>
        Savings = 1,
        /// <summary>
        /// The checking
        /// </summary>
        Checking = 2,
        /// <summary>
        /// The credit card
        /// </summary>
        CreditCard = 3,
        /// <summary>
        /// The universal
        /// </summary>
        Universal = 4,
        /// <summary>
        /// The stored value account
        /// </summary>
        StoredValueAccount = 5,
        /// <summary>
        /// The cash benefits account
        /// </summary>
        CashBenefitsAccount = 6,
        /// <summary>
        /// The food stamps account
        /// </summary>
        FoodStampsAccount = 7
    }

    /// <summary>
    /// Enumeration: LodgingChargeType
    /// </summary>
    [XmlType("LodgingChargeType")]
    public enum LodgingChargeType
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The restaurant
        /// </summary>
        Restaurant = 1,
        /// <summary>
        /// The gift shop
        /// </summary>
        GiftShop = 2
    }

    /// <summary>
    /// Enumeration: LodgingNoShowIndicator
    /// </summary>
    [XmlType("LodgingNoShowIndicator")]
    public enum LodgingNoShowIndicator
    {
        /// <summary>
        /// The not applicable
        /// </summary>
        NotApplicable = 0,
        /// <summary>
        /// The no show
        /// </summary>
        NoShow = 1
    }

    /// <summary>
    /// Enumeration: LodgingPrestigiousPropertyCode
    /// </summary>
    [XmlType("LodgingPrestigiousPropertyCode")]
    public enum LodgingPrestigiousPropertyCode
    {
        /// <summary>
        /// The non participant
        /// </summary>
        NonParticipant = 0,
        /// <summary>
        /// The dollar limit500
        /// </summary>
        DollarLimit500 = 1,
        /// <summary>
        /// The dollar limit1000
        /// </summary>
        DollarLimit1000 = 2,
        /// <summary>
        /// The dollar limit1500
        /// </summary>
        DollarLimit1500 = 3
    }

    /// <summary>
    /// Enumeration: LodgingSpecialProgramCode
    /// </summary>
    [XmlType("LodgingSpecialProgramCode")]
    public enum LodgingSpecialProgramCode
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The sale
        /// </summary>
        Sale = 1,
        /// <summary>
        /// The no show
        /// </summary>
        NoShow = 2,
        /// <summary>
        /// The advance deposit
        /// </summary>
        AdvanceDeposit = 3
    }

    /// <summary>
    /// Enumeration: PaymentAccountPassUpdaterBatchStatus
    /// </summary>
    [XmlType("PaymentAccountPassUpdaterBatchStatus")]
    public enum PaymentAccountPassUpdaterBatchStatus
    {
        /// <summary>
        /// The null
        /// </summary>
        Null = 0,
        /// <summary>
        /// The included in next batch
        /// </summary>
        IncludedInNextBatch = 1,
        /// <summary>
        /// The not included in next batch
        /// </summary>
        NotIncludedInNextBatch = 2
    }

    /// <summary>
    /// Enumeration: PaymentAccountPassUpdaterOption
    /// </summary>
    [XmlType("PaymentAccountPassUpdaterOption")]
    public enum PaymentAccountPassUpdaterOption
    {
        /// <summary>
        /// The null - THIS SHOULD NEVER BE USED.
        /// </summary>
        Null = 0,
        /// <summary>
        /// The automatic update enabled
        /// </summary>
        AutoUpdateEnabled = 1,
        /// <summary>
        /// The automatic update disabled
        /// </summary>
        AutoUpdateDisabled = 2
    }

    /// <summary>
    /// Enumeration: PaymentAccountPassUpdaterStatus
    /// </summary>
    [XmlType("PaymentAccountPassUpdaterStatus")]
    public enum PaymentAccountPassUpdaterStatus
    {
        /// <summary>
        /// The null.  THIS SHOULD NEVER BE USED
        /// </summary>
        Null = 0,
        /// <summary>
        /// The update in progress
        /// </summary>
        UpdateInProgress = 1,
        /// <summary>
        /// The match no changes
        /// </summary>
        MatchNoChanges = 2,
        /// <summary>
        /// The match account change
        /// </summary>
        MatchAccountChange = 3,
        /// <summary>
        /// The match expiration change
        /// </summary>
        MatchExpirationChange = 4,
        /// <summary>
        /// The match account closed
        /// </summary>
        MatchAccountClosed = 5,
        /// <summary>
        /// The match contact cardholder
        /// </summary>
        MatchContactCardholder = 6,
        /// <summary>
        /// The no match participating
        /// </summary>
        NoMatchParticipating = 7,
        /// <summary>
        /// The no match non participating
        /// </summary>
        NoMatchNonParticipating = 8,
        /// <summary>
        /// The invalid information
        /// </summary>
        InvalidInfo = 9,
        /// <summary>
        /// The no response
        /// </summary>
        NoResponse = 10,
        /// <summary>
        /// The not allowed
        /// </summary>
        NotAllowed = 11,
        /// <summary>
        /// The error
        /// </summary>
        Error = 12,
        /// <summary>
        /// The pass updater is disabled.
        /// </summary>
        PassUpdaterDisabled = 13,
        /// <summary>
        /// The not updated.  This should only come up in the reports to identify when the Cardholder has indicated that the card has been changed to somewhere that PassUpdater does not reach.
        /// </summary>
        NotUpdated = 14
    }

    /// <summary>
    /// Enumeration: PaymentAccountType
    /// </summary>
    [XmlType("PaymentAccountType")]
    public enum PaymentAccountType
    {
        /// <summary>
        /// The credit card
        /// </summary>
        CreditCard = 0,
        /// <summary>
        /// The checking
        /// </summary>
        Checking = 1,
        /// <summary>
        /// The savings
        /// </summary>
        Savings = 2,
        /// <summary>
        /// The ach
        /// </summary>
        Ach = 3,
        /// <summary>
        /// The other
        /// </summary>
        Other = 4
    }

    /// <summary>
    /// Enumeration: ResponseCode
    /// </summary>
    [XmlType("ResponseCode")]
    public enum ResponseCode
    {
        /// <summary>
        /// The approved
        /// </summary>
        Approved = 0,
        /// <summary>
        /// The partial approval
        /// </summary>
        PartialApproval = 5,
        /// <summary>
        /// The approved except cashback
        /// </summary>
        ApprovedExceptCashback = 6,
        /// <summary>
        /// The decline
        /// </summary>
        Decline = 20,
        /// <summary>
        /// The expired card
        /// </summary>
        ExpiredCard = 21,
        /// <summary>
        /// The duplicate approved
        /// </summary>
        DuplicateApproved = 22,
        /// <summary>
        /// The duplicate
        /// </summary>
        Duplicate = 23,
        /// <summary>
        /// The pick up card
        /// </summary>
        PickUpCard = 24,
        /// <summary>
        /// The referral call issuer
        /// </summary>
        ReferralCallIssuer = 25,
        /// <summary>
        /// The balance not available
        /// </summary>
        BalanceNotAvailable = 30,
        /// <summary>
        /// The not defined
        /// </summary>
        NotDefined = 90,
        /// <summary>
        /// The invalid data
        /// </summary>
        InvalidData = 101,
        /// <summary>
        /// The invalid account
        /// </summary>
        InvalidAccount = 102,
        /// <summary>
        /// The invalid request
        /// </summary>
        InvalidRequest = 103,
        /// <summary>
        /// The authorization failed
        /// </summary>
        AuthorizationFailed = 104,
        /// <summary>
        /// The not allowed
        /// </summary>
        NotAllowed = 105,
        /// <summary>
        /// The out of balance
        /// </summary>
        OutOfBalance = 120,
        /// <summary>
        /// The communication error
        /// </summary>
        CommunicationError = 1001,
        /// <summary>
        /// The host error
        /// </summary>
        HostError = 1002,
        /// <summary>
        /// The error
        /// </summary>
        Error = 1009,
        /// <summary>
        /// The hosted payments cancelled
        /// </summary>
        HostedPaymentsCancelled = 10000,
        /// <summary>
        /// The hosted payments error
        /// </summary>
        HostedPaymentsError = 10001
    }

    /// <summary>
    /// Enumeration: ScheduledTaskRunFrequency
    /// </summary>
    [XmlType("ScheduledTaskRunFrequency")]
    public enum ScheduledTaskRunFrequency
    {
        /// <summary>
        /// The null
        /// </summary>
        Null = -1,
        /// <summary>
        /// The one time future
        /// </summary>
        OneTimeFuture = 0,
        /// <summary>
        /// The daily
        /// </summary>
        Daily = 1,
        /// <summary>
        /// The weekly
        /// </summary>
        Weekly = 2,
        /// <summary>
        /// The bi weekly
        /// </summary>
        BiWeekly = 3,
        /// <summary>
        /// The monthly
        /// </summary>
        Monthly = 4,
        /// <summary>
        /// The bi monthly
        /// </summary>
        BiMonthly = 5,
        /// <summary>
        /// The quarterly
        /// </summary>
        Quarterly = 6,
        /// <summary>
        /// The semi annually
        /// </summary>
        SemiAnnually = 7,
        /// <summary>
        /// The yearly
        /// </summary>
        Yearly = 8
    }

    /// <summary>
    /// Enumeration: ScheduledTaskStatus
    /// </summary>
    [XmlType("ScheduledTaskStatus")]
    public enum ScheduledTaskStatus
    {
        /// <summary>
        /// The null
        /// </summary>
        Null = -1,
        /// <summary>
        /// The active
        /// </summary>
        Active = 0,
        /// <summary>
        /// The disabled
        /// </summary>
        Disabled = 1,
        /// <summary>
        /// The removed
        /// </summary>
        Removed = 2
    }

    /// <summary>
    /// Enumeration: TerminalCapabilityCode
    /// </summary>
    [XmlType("TerminalCapabilityCode")]
    public enum TerminalCapabilityCode
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown = 1,
        /// <summary>
        /// The no terminal
        /// </summary>
        NoTerminal = 2,
        /// <summary>
        /// The magstripe reader
        /// </summary>
        MagstripeReader = 3,
        /// <summary>
        /// The contactless magstripe reader
        /// </summary>
        ContactlessMagstripeReader = 4,
        /// <summary>
        /// The key entered
        /// </summary>
        KeyEntered = 5,
        /// <summary>
        /// The chip reader
        /// </summary>
        ChipReader = 6,
        /// <summary>
        /// The contactless chip reader
        /// </summary>
        ContactlessChipReader = 7
    }

    /// <summary>
    /// Enumeration: TerminalCardHolderPresentCode
    /// </summary>
    [XmlType("TerminalCardHolderPresentCode")]
    public enum TerminalCardHolderPresentCode
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown = 1,
        /// <summary>
        /// The present
        /// </summary>
        Present = 2,
        /// <summary>
        /// The not present
        /// </summary>
        NotPresent = 3,
        /// <summary>
        /// The mail order
        /// </summary>
        MailOrder = 4,
        /// <summary>
        /// The phone order
        /// </summary>
        PhoneOrder = 5,
        /// <summary>
        /// The standing authentication
        /// </summary>
        StandingAuth = 6,
        /// <summary>
        /// The eCommerce
        /// </summary>
        ECommerce = 7
    }

    /// <summary>
    /// Enumeration: TerminalCardInputCode
    /// </summary>
    [XmlType("TerminalCardInputCode")]
    public enum TerminalCardInputCode
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown = 1,
        /// <summary>
        /// The magstripe read
        /// </summary>
        MagstripeRead = 2,
        /// <summary>
        /// The contactless magstripe read
        /// </summary>
        ContactlessMagstripeRead = 3,
        /// <summary>
        /// The manual keyed
        /// </summary>
        ManualKeyed = 4,
        /// <summary>
        /// The manual keyed magstripe failure
        /// </summary>
        ManualKeyedMagstripeFailure = 5,
        /// <summary>
        /// The chip read
        /// </summary>
        ChipRead = 6,
        /// <summary>
        /// The contactless chip read
        /// </summary>
        ContactlessChipRead = 7,
        /// <summary>
        /// The manual keyed chip read failure
        /// </summary>
        ManualKeyedChipReadFailure = 8,
        /// <summary>
        /// The magstripe read chip read failure
        /// </summary>
        MagstripeReadChipReadFailure = 9,
        /// <summary>
        /// The magstripe read non technical fallback
        /// </summary>
        MagstripeReadNonTechnicalFallback = 10
    }

    /// <summary>
    /// Enumeration: TerminalCardPresentCode
    /// </summary>
    [XmlType("TerminalCardPresentCode")]
    public enum TerminalCardPresentCode
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown = 1,
        /// <summary>
        /// The present
        /// </summary>
        Present = 2,
        /// <summary>
        /// The not present
        /// </summary>
        NotPresent = 3
    }

    /// <summary>
    /// Enumeration: TerminalConsentCode
    /// </summary>
    [XmlType("TerminalConsentCode")]
    public enum TerminalConsentCode
    {
        /// <summary>
        /// The not specified
        /// </summary>
        NotSpecified = 0,
        /// <summary>
        /// The face to face
        /// </summary>
        FaceToFace = 1,
        /// <summary>
        /// The phone
        /// </summary>
        Phone = 2,
        /// <summary>
        /// The internet
        /// </summary>
        Internet = 3
    }

    /// <summary>
    /// Enumeration: TerminalCvvPresenceCode
    /// </summary>
    [XmlType("TerminalCvvPresenceCode")]
    public enum TerminalCvvPresenceCode
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The not provided
        /// </summary>
        NotProvided = 1,
        /// <summary>
        /// The provided
        /// </summary>
        Provided = 2,
        /// <summary>
        /// The illegible
        /// </summary>
        Illegible = 3,
        /// <summary>
        /// The customer illegible
        /// </summary>
        CustomerIllegible = 4
    }

    /// <summary>
    /// Enumeration: TerminalCvvResponseType
    /// </summary>
    [XmlType("TerminalCvvResponseType")]
    public enum TerminalCvvResponseType
    {
        /// <summary>
        /// The regular
        /// </summary>
        Regular = 0,
        /// <summary>
        /// The extended
        /// </summary>
        Extended = 1
    }

    /// <summary>
    /// Enumeration: TerminalEncryptionFormat
    /// </summary>
    [XmlType("TerminalEncryptionFormat")]
    public enum TerminalEncryptionFormat
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The format1
        /// </summary>
        Format1 = 1,
        /// <summary>
        /// The format2
        /// </summary>
        Format2 = 2,
        /// <summary>
        /// The format3
        /// </summary>
        Format3 = 3,
        /// <summary>
        /// The format4
        /// </summary>
        Format4 = 4
    }

    /// <summary>
    /// Enumeration: TerminalEnvironmentCode
    /// </summary>
    [XmlType("TerminalEnvironmentCode")]
    public enum TerminalEnvironmentCode
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The no terminal
        /// </summary>
        NoTerminal = 1,
        /// <summary>
        /// The local attended
        /// </summary>
        LocalAttended = 2,
        /// <summary>
        /// The local unattended
        /// </summary>
        LocalUnattended = 3,
        /// <summary>
        /// The remote attended
        /// </summary>
        RemoteAttended = 4,
        /// <summary>
        /// The remote unattended
        /// </summary>
        RemoteUnattended = 5,
        /// <summary>
        /// The eCommerce
        /// </summary>
        ECommerce = 6
    }

    /// <summary>
    /// Enumeration: TerminalMotoEciCode
    /// </summary>
    [XmlType("TerminalMotoEciCode")]
    public enum TerminalMotoEciCode
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = 0,
        /// <summary>
        /// The not used
        /// </summary>
        NotUsed = 1,
        /// <summary>
        /// The single
        /// </summary>
        Single = 2,
        /// <summary>
        /// The recurring
        /// </summary>
        Recurring = 3,
        /// <summary>
        /// The installment
        /// </summary>
        Installment = 4,
        /// <summary>
        /// The secure electronic commerce
        /// </summary>
        SecureElectronicCommerce = 5,
        /// <summary>
        /// The non authenticated secure transaction
        /// </summary>
        NonAuthenticatedSecureTransaction = 6,
        /// <summary>
        /// The non authenticated secure eCommerce transaction
        /// </summary>
        NonAuthenticatedSecureECommerceTransaction = 7,
        /// <summary>
        /// The non secure eCommerce transaction
        /// </summary>
        NonSecureECommerceTransaction = 8
    }

    /// <summary>
    /// Enumeration: TerminalType
    /// </summary>
    [XmlType("TerminalType")]
    public enum TerminalType
    {
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The point of sale
        /// </summary>
        PointOfSale = 1,
        /// <summary>
        /// The eCommerce
        /// </summary>
        ECommerce = 2,
        /// <summary>
        /// The moto
        /// </summary>
        Moto = 3,
        /// <summary>
        /// The fuel pump
        /// </summary>
        FuelPump = 4,
        /// <summary>
        /// The ATM
        /// </summary>
        Atm = 5,
        /// <summary>
        /// The voice
        /// </summary>
        Voice = 6
    }

    /// <summary>
    /// Enumeration: TokenProvider
    /// </summary>
    public enum TokenProvider
    {
        /// <summary>
        /// The null
        /// </summary>
        Null = 0,
        /// <summary>
        /// The express pass
        /// </summary>
        ExpressPASS = 1,
        /// <summary>
        /// The omni token
        /// </summary>
        OmniToken = 2,
        /// <summary>
        /// The paymetric
        /// </summary>
        Paymetric = 3,
        /// <summary>
        /// The trans armor
        /// </summary>
        TransArmor = 4
    }

    /// <summary>
    /// Enumeration: TransactionReversalType
    /// </summary>
    [XmlType("TransactionReversalType")]
    public enum TransactionReversalType
    {
        /// <summary>
        /// The system
        /// </summary>
        System = 0,
        /// <summary>
        /// The full
        /// </summary>
        Full = 1,
        /// <summary>
        /// The partial
        /// </summary>
        Partial = 2
    }

    /// <summary>
    /// Enumeration: TransactionStatusCode
    /// </summary>
    [XmlType("TransactionStatusCode")]
    public enum TransactionStatusCode
    {
        /// <summary>
        /// The in process
        /// </summary>
        InProcess = 0,
        /// <summary>
        /// The approved
        /// </summary>
        Approved = 1,
        /// <summary>
        /// The declined
        /// </summary>
        Declined = 2,
        /// <summary>
        /// The duplicate
        /// </summary>
        Duplicate = 3,
        /// <summary>
        /// The voided
        /// </summary>
        Voided = 4,
        /// <summary>
        /// The authorized
        /// </summary>
        Authorized = 5,
        /// <summary>
        /// The authentication complete
        /// </summary>
        AuthComplete = 6,
        /// <summary>
        /// The reversed
        /// </summary>
        Reversed = 7,
        /// <summary>
        /// The success
        /// </summary>
        Success = 8,
        /// <summary>
        /// The returned
        /// </summary>
        Returned = 9,
        /// <summary>
        /// The pending
        /// </summary>
        Pending = 10,
        /// <summary>
        /// The queued
        /// </summary>
        Queued = 11,
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown = 12,
        /// <summary>
        /// The error
        /// </summary>
        Error = 13,
        /// <summary>
        /// The originated
        /// </summary>
        Originated = 14,
        /// <summary>
        /// The settled
        /// </summary>
        Settled = 15,
        /// <summary>
        /// The partial approved
        /// </summary>
        PartialApproved = 16,
        /// <summary>
        /// The rejected
        /// </summary>
        Rejected = 17,
    }
}
