/*
 * Names EMV data-element tags, one per member, and each member's number is the tag's bytes read as
 * a big-endian integer. One-byte tags such as 0x81 sit in the low byte, and two-byte tags such as
 * 0x9F02 fill the low two bytes. Each member also carries a System.ComponentModel Description
 * attribute holding a short code string. That string has no part in the numeric value. Members are
 * listed mostly by name, not by tag number, so a member's position says nothing about its value.
 */
namespace TriPos.Shared.Common
{
    using System.ComponentModel;

    /// <summary>
    /// Backed by uint, so any tag of up to four bytes fits. A cast such as
    /// (uint)EmvTag.AmountAuthorisedNumeric gives 0x9F02, which is 40706. Casting a number back to
    /// EmvTag succeeds even when no member has that value. No two members here share a value, so a
    /// number maps to at most one name.
    /// </summary>
    public enum EmvTag : uint
    {
        /// <summary>
        /// The Description string can be read back through reflection, for example with
        /// GetCustomAttribute. It doesn't affect casts, comparisons or switch matching on the enum.
        /// </summary>
        [Description("BBBB")] AcquirerIdentifier = 0x9F01,
        [Description("BBBB")] AdditionalTerminalCapabilities = 0x9F40,
        /// <summary>
        /// This is a single-byte tag: 0x000081 equals 0x81, which is 129, and the leading zeros add
        /// nothing to the value.
        /// </summary>
        [Description("BBBB")] AmountAuthorisedBinary = 0x000081,
        [Description("AAAA")] AmountAuthorisedNumeric = 0x9F02,
        /// <summary>
        /// AmountOtherBinary is 0x9F04 and AmountOtherNumeric is 0x9F03; because members are listed
        /// by name, the higher number comes first.
        /// </summary>
        [Description("AAAA")] AmountOtherBinary = 0x9F04,
        [Description("AAAA")] AmountOtherNumeric = 0x9F03,
        [Description("BBBB")] AmountReferenceCurrency = 0x9F3A,
        [Description("BBBB")] ApplicationCryptogram = 0x9F26,
        [Description("BBBB")] ApplicationCurrencyCode = 0x9F42,
        [Description("BBBB")] ApplicationCurrencyExponent = 0x9F44,
        [Description("BBBB")] ApplicationDiscretionaryData = 0x9F05,
        /// <summary>
        /// Tags whose first byte is 0x5F are two-byte tags. 0x005F25 equals 0x5F25, which is 24357.
        /// </summary>
        [Description("CC")] ApplicationEffectiveDate = 0x005F25,
        [Description("CC")] ApplicationExpirationDate = 0x005F24,
        [Description("BBBB")] ApplicationFileLocator = 0x000094,
        [Description("BBBB")] ApplicationIdentifierCard = 0x00004F,
        [Description("BBBB")] ApplicationIdentifierTerminal = 0x9F06,
        [Description("BBBB")] ApplicationInterchangeProfile = 0x000082,
        [Description("BBBB")] ApplicationLabel = 0x000050,
        [Description("BBBB")] ApplicationPreferredName = 0x9F12,
        [Description("AA")] ApplicationPrimaryAccountNumber = 0x00005A,
        [Description("CC")] ApplicationPrimaryAccountNumberSequenceNumber = 0x005F34,
        [Description("BBBB")] ApplicationPriorityIndicator = 0x000087,
        [Description("BBBB")] ApplicationReferenceCurrency = 0x9F3B,
        [Description("BBBB")] ApplicationReferenceCurrencyExponent = 0x9F43,
        [Description("BBBB")] ApplicationTemplate = 0x000061,
        [Description("BBBB")] ApplicationTransactionCounter = 0x9F36,
        [Description("BBBB")] ApplicationUsageControl = 0x9F07,
        [Description("BBBB")] ApplicationVersionNumberCard = 0x9F08,
        [Description("BBBB")] ApplicationVersionNumberTerminal = 0x9F09,
        [Description("BBBB")] AuthorisationCode = 0x000089,
        [Description("BBBB")] AuthorisationResponseCode = 0x00008A,
        [Description("CC")] BankIdentifierCode = 0x005F54,
        [Description("AAAA")] CardRiskManagementDataObjectList1 = 0x00008C,
        [Description("AAAA")] CardRiskManagementDataObjectList2 = 0x00008D,
        [Description("AA")] CardholderName = 0x005F20,
        [Description("BBBB")] CardholderNameExtended = 0x9F0B,
        [Description("BBBB")] CardholderVerificationMethodList = 0x00008E,
        [Description("AAAA")] CardholderVerificationMethodResults = 0x9F34,
        [Description("BBBB")] CertificationAuthorityPublicKeyIndexCard = 0x00008F,
        [Description("BBBB")] CertificationAuthorityPublicKeyIndexTerminal = 0x9F22,
        [Description("BBBB")] CommandTemplate = 0x000083,
        [Description("BBBB")] CryptogramInformationData = 0x9F27,
        [Description("BBBB")] CustomerExclusiveData = 0x9F7C,
        [Description("BBBB")] DataAuthenticationCode = 0x9F45,
        [Description("BBBB")] DedicatedFileName = 0x000084,
        [Description("BBBB")] DirectoryDefinitionFileName = 0x00009D,
        [Description("BBBB")] DirectoryDiscretionaryTemplate = 0x000073,
        [Description("BBBB")] DynamicDataAuthenticationDataObjectList = 0x9F49,
        [Description("BBBB")] EvmProprietaryTemplate = 0x000070,
        /// <summary>
        /// This is the only tag here whose first byte is 0xBF. 0x00BF0C is 48908, the largest value
        /// in the enum.
        /// </summary>
        [Description("BBBB")] FileControlInformationIssuerDiscretionaryData = 0x00BF0C,
        [Description("BBBB")] FileControlInformationProprietaryTemplate = 0x0000A5,
        [Description("BBBB")] FileControlInformationTemplate = 0x00006F,
        [Description("BBBB")] FormFactorIndicator = 0x9F6E,
        [Description("BBBB")] IccDynamicNumber = 0x9F4C,
        [Description("BBBB")] IntegratedCircuitCardPinEnciphermentPublicKeyCertificate = 0x9F2D,
        [Description("BBBB")] IntegratedCircuitCardPinEnciphermentPublicKeyExponent = 0x9F2E,
        [Description("BBBB")] IntegratedCircuitCardPinEnciphermentPublicKeyRemainder = 0x9F2F,
        [Description("BBBB")] IntegratedCircuitCardPublicKeyCertificate = 0x9F46,
        [Description("BBBB")] IntegratedCircuitCardPublicKeyExponent = 0x9F47,
        [Description("BBBB")] IntegratedCircuitCardPublicKeyRemainder = 0x9F48,
        [Description("BBBB")] InterfaceDeviceSerialNumber = 0x9F1E,
        [Description("CC")] InternationalBankAccountNumber = 0x005F53,
        [Description("BBBB")] IssuerActionCodeDefault = 0x9F0D,
        [Description("BBBB")] IssuerActionCodeDenial = 0x9F0E,
        [Description("BBBB")] IssuerActionCodeOnline = 0x9F0F,
        [Description("BBBB")] IssuerApplicationData = 0x9F10,
        [Description("BBBB")] IssuerAuthenticationData = 0x000091,
        [Description("BBBB")] IssuerCodeTableIndex = 0x9F11,
        [Description("AA")] IssuerCountryCode = 0x005F28,
        [Description("CC")] IssuerCountryCodeAlpha2Format = 0x005F55,
        [Description("CC")] IssuerCountryCodeAlpha3Format = 0x005F56,
        /// <summary>
        /// At 0x42, which is 66, this is the smallest value in the enum.
        /// </summary>
        [Description("BBBB")] IssuerIdentificationNumber = 0x000042,
        [Description("BBBB")] IssuerPublicKeyCertificate = 0x000090,
        [Description("BBBB")] IssuerPublicKeyExponent = 0x9F32,
        [Description("BBBB")] IssuerPublicKeyRemainder = 0x000092,
        [Description("BBBB")] IssuerScriptCommand = 0x000086,
        [Description("BBBB")] IssuerScriptIdentifier = 0x9F18,
        [Description("BBBB")] IssuerScriptResults = 0x9F5B,
        [Description("BBBB")] IssuerScriptTemplate1 = 0x000071,
        [Description("BBBB")] IssuerScriptTemplate2 = 0x000072,
        [Description("AA")] IssuerUrl = 0x005F50,
        [Description("AA")] LanguagePreference = 0x005F2D,
        [Description("BBBB")] LastOnlineApplicationTransactionCounterAtcRegister = 0x9F13,
        /// <summary>
        /// From here several two-byte tags are written with a leading 0x00, as in 0x009F4D. That
        /// equals 0x9F4D, so the padding has no effect.
        /// </summary>
        [Description("BBBB")] LogEntry = 0x009F4D,
        [Description("BBBB")] LogFormat = 0x009F4F,
        [Description("BBBB")] LowerConsecutiveOfflineLimit = 0x009F14,
        [Description("BBBB")] MerchantCategoryCode = 0x009F15,
        [Description("BBBB")] MerchantIdentifier = 0x009F16,
        [Description("BBBB")] MerchantNameandLocation = 0x009F4E,
        [Description("BBBB")] PersonalIdentificationNumberPinTryCounter = 0x009F17,
        [Description("BBBB")] PointOfServiceEntryMode = 0x009F39,
        [Description("BBBB")] ProcessingOptionsDataObjectList = 0x009F38,
        [Description("BBBB")] ResponseMessageTemplateFormat1 = 0x000080,
        [Description("BBBB")] ResponseMessageTemplateFormat2 = 0x000077,
        [Description("AA")] ServiceCode = 0x005F30,
        [Description("BBBB")] ShortFileIdentifier = 0x000088,
        [Description("BBBB")] SignedDynamicApplicationData = 0x9F4B,
        [Description("BBBB")] SignedStaticApplicationData = 0x000093,
        [Description("BBBB")] StaticDataAuthenticationTagList = 0x9F4A,
        [Description("AAAA")] TerminalCapabilities = 0x009F33,
        [Description("BBBB")] TerminalCountryCode = 0x009F1A,
        [Description("BBBB")] TerminalFloorLimit = 0x009F1B,
        [Description("BBBB")] TerminalIdentification = 0x009F1C,
        [Description("BBBB")] TerminalRiskManagementData = 0x009F1D,
        [Description("BBBB")] TerminalTransactionQualifiers = 0x009F66,
        [Description("BBBB")] TerminalType = 0x009F35,
        [Description("BBBB")] TerminalVerificationResults = 0x000095,
        [Description("BBBB")] Track1DiscretionaryData = 0x009F1F,
        [Description("BBBB")] Track2DiscretionaryData = 0x009F20,
        [Description("BBBB")] Track2EquivalentData = 0x000057,
        [Description("BBBB")] TransactionCategoryCode = 0x009F53,
        [Description("BBBB")] TransactionCertificateHashValue = 0x000098,
        [Description("BBBB")] TransactionCertificateDataObjectList = 0x000097,
        [Description("AA")] TransactionCurrencyCode = 0x005F2A,
        [Description("AA")] TransactionCurrencyExponent = 0x005F36,
        [Description("BBBB")] TransactionDate = 0x00009A,
        [Description("BBBB")] TransactionPersonalIdentificationNumberData = 0x000099,
        [Description("BBBB")] TransactionReferenceCurrencyCode = 0x009F3C,
        [Description("BBBB")] TransactionReferenceCurrencyExponent = 0x009F3D,
        [Description("BBBB")] TransactionSequenceCounter = 0x9F41,
        [Description("BBBB")] TransactionStatusInformation = 0x00009B,
        [Description("BBBB")] TransactionTime = 0x009F21,
        [Description("BBBB")] TransactionType = 0x00009C,
        [Description("BBBB")] UnpredictableNumber = 0x009F37,
        [Description("BBBB")] UpperConsecutiveOfflineLimit = 0x9F23,

        /// <summary>
        /// Unlike the two-byte tags above, which start with 0x9F, 0x5F or 0xBF, this value's first
        /// byte is 0x10. No other member shares its value.
        /// </summary>
        [Description("BBBB")] IngenicoSignatureRequiredTag = 0x1002 // 4098
    }
}
