using System;
using System.Collections.Generic;
using System.Linq;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// EMV Tags.
    /// </summary>
    public enum EmvTag : UInt32
    {
        /// <summary>
        /// (Acquirer Identifier) Identifies the acquirer within a payment system
        /// </summary>
        AcquirerIdentifier = 0x9F01,

        /// <summary>
        /// Additional terminal capabilities
        /// </summary>
        AdditionalTerminalCapabilities = 0x9F40,

        /// <summary>
        /// Indicates the amount used in the binary format.
        /// </summary>
        AmountAuthorisedBinary = 0x81,

        /// <summary>
        /// Tag field contains the amount aurthorised.
        /// </summary>
        AmountAuthorisedNumeric = 0x9F02,

        /// <summary>
        /// Indicates the cashback amount (binary format)
        /// </summary>
        AmountOtherBinary = 0x9F04,

        /// <summary>
        /// Tag field to contain cashback amount (numeric format)
        /// </summary>
        AmountOtherNumeric = 0x9F03,

        /// <summary>
        /// Tag field to contain proput transaction amt/reference currency conversion rate.
        /// </summary>
        AmountReferenceCurrency = 0x9F3A,

        /// <summary>
        /// Application Cryptogram
        /// </summary>
        ApplicationCryptogram = 0x9F26,

        /// <summary>
        /// Tag field containing Application Currency Code.
        /// </summary>
        ApplicationCurrencyCode = 0x9F42,

        /// <summary>
        /// Tag field containing Application Currency Exponent.
        /// </summary>
        ApplicationCurrencyExponent = 0x9F44,

        /// <summary>
        /// Tag field containing Application Discretionary Data.
        /// </summary>
        ApplicationDiscretionaryData = 0x9F05,

        /// <summary>
        /// Application Effective Date
        /// </summary>
        ApplicationEffectiveDate = 0x5F25,

        /// <summary>
        /// Application Expiration Date
        /// </summary>
        ApplicationExpirationDate = 0x5F24,

        /// <summary>
        /// Application File Locator
        /// </summary>
        ApplicationFileLocator = 0x94,

        /// <summary>
        /// Application Identifier (Card)
        /// </summary>
        ApplicationIdentifierCard = 0x4F,

        /// <summary>
        /// Application Identifier (Terminal)
        /// </summary>
        ApplicationIdentifierTerminal = 0x9F06,

        /// <summary>
        /// Application Interchange Profile
        /// </summary>
        ApplicationInterchangeProfile = 0x82,

        /// <summary>
        /// Application Label
        /// </summary>
        ApplicationLabel = 0x50,

        /// <summary>
        /// Tag field containing Cardholder's preferred name.
        /// </summary>
        ApplicationPreferredName = 0x9F12,

        /// <summary>
        /// Application Primary Account Number (PAN)
        /// </summary>
        ApplicationPrimaryAccountNumber = 0x5A,

        /// <summary>
        /// Application PAN Sequence Number
        /// </summary>
        ApplicationPrimaryAccountNumberSequenceNumber = 0x5F34,

        /// <summary>
        /// Tag field containing Application Priority Indicator.
        /// </summary>
        ApplicationPriorityIndicator = 0x87,

        /// <summary>
        /// Application Reference Currency
        /// </summary>
        ApplicationReferenceCurrency = 0x9F3B,

        /// <summary>
        /// Tag field containing Application Reference Currency Exponent
        /// </summary>
        ApplicationReferenceCurrencyExponent = 0x9F43,

        /// <summary>
        /// Application Template
        /// </summary>
        ApplicationTemplate = 0x61,

        /// <summary>
        /// Application Transaction Counter (ATC)
        /// </summary>
        ApplicationTransactionCounter = 0x9F36,

        /// <summary>
        /// Application Usage Control
        /// </summary>
        ApplicationUsageControl = 0x9F07,

        /// <summary>
        /// Card Application Version Number
        /// </summary>
        ApplicationVersionNumberCard = 0x9F08,

        /// <summary>
        /// Terminal Application Version Number
        /// </summary>
        ApplicationVersionNumberTerminal = 0x9F09,

        /// <summary>
        /// Authorization Code
        /// </summary>
        AuthorisationCode = 0x89,

        /// <summary>
        /// Authorization Response Code
        /// </summary>
        AuthorisationResponseCode = 0x8A,

        /// <summary>
        /// Bank Identifier Code (BIC)
        /// </summary>
        BankIdentifierCode = 0x5F54,

        /// <summary>
        /// Card Risk Management Data Object List 1 (CDOL1)
        /// </summary>
        CardRiskManagementDataObjectList1 = 0x8C,

        /// <summary>
        /// Card Risk Management Data Object List 2 (CDOL2)
        /// </summary>
        CardRiskManagementDataObjectList2 = 0x8D,

        /// <summary>
        /// Cardholder Name
        /// </summary>
        CardholderName = 0x5F20,

        /// <summary>
        /// Cardholder Name Extended
        /// </summary>
        CardholderNameExtended = 0x9F0B,

        /// <summary>
        /// Cardholder Verification Method (CVM) List
        /// </summary>
        CardholderVerificationMethodList = 0x8E,

        /// <summary>
        /// Cardholder Verification Method (CVM) Results
        /// </summary>
        CardholderVerificationMethodResults = 0x9F34,

        /// <summary>
        /// Certificate Authority (CA) Public Key Index (Card)
        /// </summary>
        CertificationAuthorityPublicKeyIndexCard = 0x8F,

        /// <summary>
        /// Certificate Authority (CA) Public Key Index (Terminal)
        /// </summary>
        CertificationAuthorityPublicKeyIndexTerminal = 0x9F22,

        /// <summary>
        /// Command Template
        /// </summary>
        CommandTemplate = 0x83,

        /// <summary>
        /// Cryptogram Information Data
        /// </summary>
        CryptogramInformationData = 0x9F27,

        /// <summary>
        /// Customer Exclusive Data
        /// </summary>
        CustomerExclusiveData = 0x9F7C,

        /// <summary>
        /// Data Authentication Code
        /// </summary>
        DataAuthenticationCode = 0x9F45,

        /// <summary>
        /// Dedicated File (DF) Name
        /// </summary>
        DedicatedFileName = 0x84,

        /// <summary>
        /// Directory Definition File (DDF) Name
        /// </summary>
        DirectoryDefinitionFileName = 0x9D,

        /// <summary>
        /// Directory Discretionary Template
        /// </summary>
        DirectoryDiscretionaryTemplate = 0x73,

        /// <summary>
        /// Dynamic Data Authentication Data Object List (DDOL)
        /// </summary>
        DynamicDataAuthenticationDataObjectList = 0x9F49,

        /// <summary>
        /// EMV Proprietary Template
        /// </summary>
        EvmProprietaryTemplate = 0x70,

        /// <summary>
        /// File Control Information (FCI) Issuer Discretionary Data
        /// </summary>
        FileControlInformationIssuerDiscretionaryData = 0xBF0C,

        /// <summary>
        /// File Control Information (FCI) Proprietary Template
        /// </summary>
        FileControlInformationProprietaryTemplate = 0xA5,

        /// <summary>
        /// File Control Information (FCI) Template
        /// </summary>
        FileControlInformationTemplate = 0x6F,

        /// <summary>
        /// Tag field containing Visa-specific data.
        /// </summary>
        FormFactorIndicator = 0x9F6E,

        /// <summary>
        /// Integrated Circuit Card (ICC) Dynamic Number
        /// </summary>
        IccDynamicNumber = 0x9F4C,

        /// <summary>
        /// ICC PIN Encipherment Public Key Certificate
        /// </summary>
        IntegratedCircuitCardPinEnciphermentPublicKeyCertificate = 0x9F2D,

        /// <summary>
        /// ICC PIN Encipherment Public Key Exponent
        /// </summary>
        IntegratedCircuitCardPinEnciphermentPublicKeyExponent = 0x9F2E,

        /// <summary>
        /// ICC PIN Encipherment Public Key Remainder
        /// </summary>
        IntegratedCircuitCardPinEnciphermentPublicKeyRemainder = 0x9F2F,

        /// <summary>
        /// ICC Public Key Certificate
        /// </summary>
        IntegratedCircuitCardPublicKeyCertificate = 0x9F46,

        /// <summary>
        /// ICC Public Key Exponent
        /// </summary>
        IntegratedCircuitCardPublicKeyExponent = 0x9F47,

        /// <summary>
        /// ICC Public Key Remainder
        /// </summary>
        IntegratedCircuitCardPublicKeyRemainder = 0x9F48,

        /// <summary>
        /// Interface Device (IFD) Serial Number
        /// </summary>
        InterfaceDeviceSerialNumber = 0x9F1E,

        /// <summary>
        /// IBAN
        /// </summary>
        InternationalBankAccountNumber = 0x5F53,

        /// <summary>
        /// Issuer Action Code - Default
        /// </summary>
        IssuerActionCodeDefault = 0x9F0D,

        /// <summary>
        /// Issuer Action Code - Denial
        /// </summary>
        IssuerActionCodeDenial = 0x9F0E,

        /// <summary>
        /// Issuer Action Code - Online
        /// </summary>
        IssuerActionCodeOnline = 0x9F0F,

        /// <summary>
        /// Issuer Application Data
        /// </summary>
        IssuerApplicationData = 0x9F10,

        /// <summary>
        /// Issuer Authentication Data
        /// </summary>
        IssuerAuthenticationData = 0x91,

        /// <summary>
        /// Issuer Code Table Index
        /// </summary>
        IssuerCodeTableIndex = 0x9F11,

        /// <summary>
        /// Issuer Country Code - Numeric Format
        /// </summary>
        IssuerCountryCode = 0x5F28,

        /// <summary>
        /// Issuer Country Code (Alpha2 format)
        /// </summary>
        IssuerCountryCodeAlpha2Format = 0x5F55,

        /// <summary>
        /// Issuer Country Code (Alpha3 format)
        /// </summary>
        IssuerCountryCodeAlpha3Format = 0x5F56,

        /// <summary>
        /// Issuer Identification Number (BIN)
        /// </summary>
        IssuerIdentificationNumber = 0x42,

        /// <summary>
        /// Issuer Public Key Certificate
        /// </summary>
        IssuerPublicKeyCertificate = 0x90,

        /// <summary>
        /// Issuer Public Key Exponent
        /// </summary>
        IssuerPublicKeyExponent = 0x9F32,

        /// <summary>
        /// Issuer Public Key Remainder
        /// </summary>
        IssuerPublicKeyRemainder = 0x92,

        /// <summary>
        /// Issuer Script Command
        /// </summary>
        IssuerScriptCommand = 0x86,

        /// <summary>
        /// Issuer Script Identifier
        /// </summary>
        IssuerScriptIdentifier = 0x9F18,

        /// <summary>
        /// Issuer Script Results
        /// </summary>
        IssuerScriptResults = 0x9F5B,

        /// <summary>
        /// Issuer Script Template 1
        /// </summary>
        IssuerScriptTemplate1 = 0x71,

        /// <summary>
        /// Issuer Script Template 2
        /// </summary>
        IssuerScriptTemplate2 = 0x72,

        /// <summary>
        /// Issuer URL
        /// </summary>
        IssuerUrl = 0x5F50,

        /// <summary>
        /// Language Preference
        /// </summary>
        LanguagePreference = 0x5F2D,

        /// <summary>
        /// Last Online Application Transaction Counter (ATC) Register
        /// </summary>
        LastOnlineApplicationTransactionCounterAtcRegister = 0x9F13,

        /// <summary>
        /// Log Entry
        /// This defines the location (SFI) of the log and the number of records maintained by the card
        /// for the terminal to read. When the log is updated, the terminal retrieves the records from
        /// the card to store in its own log.
        /// </summary>
        LogEntry = 0x9F4D,

        /// <summary>
        /// Log Format
        /// This defines the data elements and their order within the log records maintained by the card,
        /// For example transaction currency code (Tag 5F2A), transaction amount (Tag 9F02), terminal country
        /// code (Tag 9F1A), authorisation amount (Tag 9F0E)
        /// </summary>
        LogFormat = 0x9F4F,

        /// <summary>
        /// Lower Consecutive Offline Limit
        /// </summary>
        LowerConsecutiveOfflineLimit = 0x9F14,

        /// <summary>
        /// Merchant Category Code
        /// </summary>
        MerchantCategoryCode = 0x9F15,

        /// <summary>
        /// Merchant Identifier
        /// </summary>
        MerchantIdentifier = 0x9F16,

        /// <summary>
        /// Merchant Name and Location
        /// </summary>
        MerchantNameandLocation = 0x9F4E,

        /// <summary>
        /// Personal Identification Number (PIN) Try Counter
        /// A counter that reports progress in entering an off-line PIN while preserving
        /// the privacy of the PIN.
        /// </summary>
        PersonalIdentificationNumberPinTryCounter = 0x9F17,

        /// <summary>
        /// Point-of-Service (POS) Entry Mode
        /// </summary>
        PointOfServiceEntryMode = 0x9F39,

        /// <summary>
        /// Processing Options Data Object List (PDOL)
        /// </summary>
        ProcessingOptionsDataObjectList = 0x9F38,

        /// <summary>
        /// Response Message Template Format 1
        /// </summary>
        ResponseMessageTemplateFormat1 = 0x80,

        /// <summary>
        /// Response Message Template Format 2
        /// </summary>
        ResponseMessageTemplateFormat2 = 0x77,

        /// <summary>
        /// Service Code
        /// </summary>
        ServiceCode = 0x5F30,

        /// <summary>
        /// Short File Identifier (SFI)
        /// </summary>
        ShortFileIdentifier = 0x88,

        /// <summary>
        /// Signed Dynamic Application Data
        /// </summary>
        SignedDynamicApplicationData = 0x9F4B,

        /// <summary>
        /// Signed Static Application Data
        /// </summary>
        SignedStaticApplicationData = 0x93,

        /// <summary>
        /// Static Data Authentication Tag List
        /// </summary>
        StaticDataAuthenticationTagList = 0x9F4A,

        /// <summary>
        /// Terminal Capabilities
        /// </summary>
        TerminalCapabilities = 0x9F33,

        /// <summary>
        /// Tag field containing terminal country code.
        /// </summary>
        TerminalCountryCode = 0x9F1A,

        /// <summary>
        /// Terminal Floor Limit
        /// </summary>
        TerminalFloorLimit = 0x9F1B,

        /// <summary>
        /// Terminal Identification
        /// </summary>
        TerminalIdentification = 0x9F1C,

        /// <summary>
        /// Terminal Risk Management Data
        /// </summary>
        TerminalRiskManagementData = 0x9F1D,

        /// <summary>
        /// Terminal Transaction Qualifiers
        /// </summary>
        TerminalTransactionQualifiers = 0x9F66,

        /// <summary>
        /// Terminal Type
        /// </summary>
        TerminalType = 0x9F35,

        /// <summary>
        /// Terminal Verification Results
        /// </summary>
        TerminalVerificationResults = 0x95,

        /// <summary>
        /// Track 1 Discretionary Data
        /// </summary>
        Track1DiscretionaryData = 0x9F1F,

        /// <summary>
        /// Track 2 Discretionary Data
        /// </summary>
        Track2DiscretionaryData = 0x9F20,

        /// <summary>
        /// Track 2 Equivalent Data
        /// </summary>
        Track2EquivalentData = 0x57,

        /// <summary>
        /// Transaction Category code
        /// </summary>
        TransactionCategoryCode = 0x9F53,

        /// <summary>
        /// Transaction Certificate (TC) Hash Value
        /// </summary>
        TransactionCertificateHashValue = 0x98,

        /// <summary>
        /// Transaction Certificate Data Object List (TDOL)
        /// </summary>
        TransactionCertificateDataObjectList = 0x97,

        /// <summary>
        /// Transaction Currency Code
        /// </summary>
        TransactionCurrencyCode = 0x5F2A,

        /// <summary>
        /// Transaction Currency Exponent
        /// </summary>
        TransactionCurrencyExponent = 0x5F36,

        /// <summary>
        /// Transaction Date
        /// </summary>
        TransactionDate = 0x9A,

        /// <summary>
        /// Transaction Personal Identification Number (PIN) Data
        /// </summary>
        TransactionPersonalIdentificationNumberData = 0x99,

        /// <summary>
        /// Tag field containing Proprietary Transaction Curency Code/Reference Currency Code
        /// </summary>
        TransactionReferenceCurrencyCode = 0x9F3C,

        /// <summary>
        /// Tag field containing Proprietary Transaction Curency Exponent/Reference Currency Conversion
        /// </summary>
        TransactionReferenceCurrencyExponent = 0x9F3D,

        /// <summary>
        /// Application Transaction Counter (ATC) Register
        /// Note: Documents produced by EMVCo refer to this as "Application Transaction Counter (ATC)".
        /// To avoid possible confusion with Tag 9F36, the longer form used by APACS (Association for
        /// Payment Clearing Services) has been adopted.
        /// </summary>
        TransactionSequenceCounter = 0x9F41,

        /// <summary>
        /// Transaction Status Information
        /// </summary>
        TransactionStatusInformation = 0x9B,

        /// <summary>
        /// Transaction Time
        /// </summary>
        TransactionTime = 0x9F21,

        /// <summary>
        /// Transaction Type
        /// </summary>
        TransactionType = 0x9C,

        /// <summary>
        /// Tag field including an unpredictable value
        /// </summary>
        UnpredictableNumber = 0x9F37,

        /// <summary>
        /// Upper Consecutive Offline Limit
        /// </summary>
        UpperConsecutiveOfflineLimit = 0x9F23,

        /// <summary>
        /// Value 1002 for Signature required by Ingenico PED.
        /// </summary>
        IngenicoSignatureRequiredTag = 0x1002,

        /// <summary>
        /// Value of 1000 for Interac Account type by Ingenico PED.
        /// </summary>
        IngenicoInteracAccountType = 0x1000,

        // INCOMM DATA
        /// <summary>
        /// 0xDF10
        /// </summary>
        VoyagerID = 0xDF10,

        /// <summary>
        /// 0xDF11
        /// </summary>
        VehicleID = 0xDF11,

        /// <summary>
        /// 0xDF12
        /// </summary>
        DriverID = 0xDF12,

        /// <summary>
        /// 0xDF13
        /// </summary>
        Odometer = 0xDF13,

        /// <summary>
        /// 0xDF20
        /// </summary>
        TrailerID = 0xDF20,

        /// <summary>
        /// 0xDF21
        /// </summary>
        ReeferHours = 0xDF21,

        /// <summary>
        /// 0xDF22
        /// </summary>
        TripNumber = 0xDF22,

        /// <summary>
        /// 0xDF23
        /// </summary>
        ExtendedDriverID = 0xDF23,

        /// <summary>
        /// 0xDF24
        /// </summary>
        UnitID = 0xDF24,

        /// <summary>
        /// 0xDF25
        /// </summary>
        ContractID = 0xDF25,

        /// <summary>
        /// 0xDF26
        /// </summary>
        DriverLicense = 0xDF26,

        /// <summary>
        /// 0xDF27
        /// </summary>
        DriverLicenseState = 0xDF27,

        /// <summary>
        /// 0xDF28
        /// </summary>
        VehicleLicense = 0xDF28,

        /// <summary>
        /// 0xDF29
        /// </summary>
        VehicleLicenseState = 0xDF29,

        /// <summary>
        /// 0xDF30 REFER DOCUMENT FOR TAG NAME
        /// </summary>
        TAGDF30 = 0xDF30,

        /// <summary>
        /// 0xDF31
        /// </summary>
        TrailerLicenseState = 0xDF31,

        /// <summary>
        /// 0xDF32 REFER DOCUMENT FOR TAG NAME
        /// </summary>
        TAGDF32 = 0xDF32,

        /// <summary>
        /// 0xDF34
        /// </summary>
        ChipOfflinePurchaseRestrictionAmountForFuel = 0xDF34,

        /// <summary>
        /// 0xDF35
        /// </summary>
        ChipOfflinePurchaseRestrictionAmountForNonFuel = 0xDF35,

        /// <summary>
        /// 0xDF36
        /// </summary>
        RelationshipCodes = 0xDF36,

        /// <summary>
        /// 0xDF37
        /// </summary>
        ThirdPartyReferenceDataGeneration2 = 0xDF37,

        /// <summary>
        /// 0xDF38
        /// </summary>
        LoyaltyID = 0xDF38,

        /// <summary>
        /// 0xDF39
        /// </summary>
        PurchaseDeviceSequenceNumber = 0xDF39,

        /// <summary>
        /// 0xDF40
        /// </summary>
        GenericID = 0xDF40,

        /// <summary>
        /// 0xDF41
        /// </summary>
        VehicleID2 = 0xDF41,

        /// <summary>
        /// 0xDF43
        /// </summary>
        DriverID2 = 0xDF43,

        /// <summary>
        /// 0xDF52
        /// </summary>
        TrailerNumber = 0xDF52,

        /// <summary>
        /// 0xDF53
        /// </summary>
        EmployeeNumber = 0xDF53,

        /// <summary>
        /// 0xDF54
        /// </summary>
        PONumber = 0xDF54,

        /// <summary>
        /// 0xDF55
        /// </summary>
        AdditionalPromptedData1 = 0xDF55,

        /// <summary>
        /// 0xDF56
        /// </summary>
        AdditionalPromptedData2 = 0xDF56,

        // Further card tags the callers use.
        AccountTypeSelected = 0x5F57,
        TrkTwoEquivInContactlessMagstripeModeProcessingInfo = 0x9F6B,
        // Device and fleet tags whose numbers the callers do not show; numbered in a block no card tag uses.
        BinRangeModuleId = 0xFFFF01,
        CardData = 0xFFFF02,
        CardNumber = 0xFFFF03,
        ClearTrack1 = 0xFFFF04,
        ClearTrack2 = 0xFFFF05,
        ConfirmationResponseCode = 0xFFFF06,
        EncryptedPaymentType = 0xFFFF07,
        EncryptionModuleId = 0xFFFF08,
        ErrorResponseCode = 0xFFFF09,
        ExtendedTags = 0xFFFF0A,
        HostResponseAvailable = 0xFFFF0B,
        MessageAuthenticationCode = 0xFFFF0C,
        PinBlk = 0xFFFF0D,
        PinBlock = 0xFFFF0E,
        PinByPassed = 0xFFFF0F,
        PinRequired = 0xFFFF10,
        PlatformVsdResponse_AccountNumber = 0xFFFF11,
        PlatformVsdResponse_BinMatchId = 0xFFFF12,
        PlatformVsdResponse_Encrypted = 0xFFFF13,
        PlatformVsdResponse_EncryptionModule = 0xFFFF14,
        PlatformVsdResponse_ExpirationDate = 0xFFFF15,
        PlatformVsdResponse_SecurityCode = 0xFFFF16,
        PlatformVsdResponse_Track1 = 0xFFFF17,
        PlatformVsdResponse_Track1Masked = 0xFFFF18,
        PlatformVsdResponse_Track2 = 0xFFFF19,
        PlatformVsdResponse_Track2Masked = 0xFFFF1A,
        PlatformVsdResponse_Track3 = 0xFFFF1B,
        PlatformVsdResponse_TrackEncryptionKsn = 0xFFFF1C,
        ProcessedOnlineIndicator = 0xFFFF1D,
        ReservedVerifone = 0xFFFF1E,
        ResponseTagsData = 0xFFFF1F,
        ReturnedTags = 0xFFFF20,
        SecurityCode = 0xFFFF21,
        TransactionDecision = 0xFFFF22,
        Type = 0xFFFF23,
        U_VFI_Payment_Type = 0xFFFF24,
        VerifoneCEVMKernel = 0xFFFF25,
        Workspace = 0xFFFF26,
        FleetAdditionalPromptData1 = 0xFFFF27,
        FleetAdditionalPromptData2 = 0xFFFF28,
        FleetCardAdditionalHostData = 0xFFFF29,
        FleetDriverIDNumber = 0xFFFF2A,
        FleetJobNumber = 0xFFFF2B,
        FleetPDSequenceNumber = 0xFFFF2C,
        FleetPPAdditionalData = 0xFFFF2D,
        FleetPolicyDirectorySelector = 0xFFFF2E,
        FleetTrailerNumber = 0xFFFF2F,
        FleetUserID = 0xFFFF30,
        FleetVehicleNumber = 0xFFFF31,
        TransactionContextAdditionalInformation = 0xFFFF32,
        TransactionContextAdditionalPromptingInformation = 0xFFFF33,
        TransactionContextCarriedOutOfBandData = 0xFFFF34,
        TransactionContextDataRecords = 0xFFFF35,
        TransactionContextPromptForData = 0xFFFF36,
        TransactionContextRRRelevantData = 0xFFFF37,
        TransactionContextRetailMerchantInformation = 0xFFFF38,
        TransactionContextServicesAvailable = 0xFFFF39,
        TransactionContextSupportedProducts = 0xFFFF3A,
    }
}
