/*
 * Holds the transaction settings section of an XML configuration read and written by
 * XmlSerializer. Each setting is stored twice: a string backing property mapped to an XML element,
 * and an XmlIgnore typed property that parses that string on every read through extension helpers,
 * passing each a default value. Nothing is cached, so a changed backing string shows up on the
 * next read. A few settings (the cashback and tip selections, the provisional amount and the
 * Maestro flag) stay raw strings, and Store and Forward are nested sections. GetTerminalCatCode
 * reduces the parsed MarketCode to a one-letter category code.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using TriPos.Shared.Common;
using static TriPos.Shared.Extensions.Extensions;

namespace TriPos.Shared.Configuration
{
    [Serializable]
    public class TransactionConfig : CloneShallowBase<TransactionConfig>, IConfigSection
    {
        /// <summary>
        /// Typed views are XmlIgnore, so only the string backings take part in serialization; false
        /// is passed as the default for this flag.
        /// </summary>
        [XmlIgnore]
        public bool AllowPartialApprovals => AllowPartialApprovalsBacking.ToBoolWithDefault(false);

        /// <summary>
        /// IsNullable = true makes XmlSerializer write a null backing as an element with xsi:nil
        /// instead of dropping it; the same holds for every backing marked this way.
        /// </summary>
        [XmlElement("allowPartialApprovals", IsNullable = true)]
        public string? AllowPartialApprovalsBacking { get; set; }

        [XmlIgnore]
        public bool CheckForDuplicateTransactions =>
            CheckForDuplicateTransactionsBacking.ToBoolWithDefault(false);

        [XmlElement("checkForDuplicateTransactions", IsNullable = true)]
        public string? CheckForDuplicateTransactionsBacking { get; set; }

        /// <summary>
        /// Passes 1 as the default increment; this and CardReadRetries are the only integer
        /// settings in the class.
        /// </summary>
        [XmlIgnore]
        public int CashbackAmountIncrement => CashbackAmountIncrementBacking.ToIntWithDefault(1);

        [XmlElement("cashbackAmountIncrement", IsNullable = true)]
        public string? CashbackAmountIncrementBacking { get; set; }

        /// <summary>
        /// Kept as the raw element text; this class does no parsing of the selection list.
        /// </summary>
        [XmlElement("cashbackSelections", IsNullable = true)]
        public string? CashbackSelections { get; set; }

        [XmlIgnore]
        public bool ConfirmOriginalAmount => ConfirmOriginalAmountBacking.ToBoolWithDefault(false);

        [XmlElement("confirmOriginalAmount", IsNullable = true)]
        public string? ConfirmOriginalAmountBacking { get; set; }

        /// <summary>
        /// Defaults to true, as do ConfirmConvenienceFeeAmount and
        /// IsConfirmTotalAmountScreenDisplayed; every other bool setting here defaults to false.
        /// </summary>
        [XmlIgnore]
        public bool PromptToRemoveCardAtTransactionStart =>
            PromptToRemoveCardAtTransactionStartBacking.ToBoolWithDefault(true);

        [XmlElement("promptToRemoveCardAtTransactionStart", IsNullable = true)]
        public string? PromptToRemoveCardAtTransactionStartBacking { get; set; }

        /// <summary>
        /// Enum settings pass ignoreCase: true and a fallback member, here
        /// AvsEntryRequiredType.Never.
        /// </summary>
        [XmlIgnore]
        public AvsEntryRequiredType CreditAvsEntryCondition =>
            CreditAvsEntryConditionBacking.ToEnumOrDefault(AvsEntryRequiredType.Never, ignoreCase: true);

        [XmlElement("creditAvsEntryCondition", IsNullable = true)]
        public string? CreditAvsEntryConditionBacking { get; set; }

        /// <summary>
        /// Parsed inline with the invariant culture and NumberStyles.Number, so '1,250.50' reads as
        /// 1250.50 whatever the machine culture; null, empty or unparsable text gives 0m.
        /// </summary>
        [XmlIgnore]
        public decimal CreditSaleSignatureThresholdAmount =>
            decimal.TryParse(CreditSaleSignatureThresholdAmountBacking, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) ? amount : 0m;

        [XmlElement("creditSaleSignatureThresholdAmount", IsNullable = true)]
        public string? CreditSaleSignatureThresholdAmountBacking { get; set; }

        /// <summary>
        /// Currency, country and language pass Usd, Usa and English as their fallbacks.
        /// </summary>
        [XmlIgnore]
        public CurrencyCodeDto CurrencyCode =>
            CurrencyCodeBacking.ToEnumOrDefault(CurrencyCodeDto.Usd, ignoreCase: true);

        [XmlElement("currencyCode", IsNullable = true)]
        public string? CurrencyCodeBacking { get; set; }

        [XmlIgnore]
        public CountryCode CountryCode => CountryCodeBacking.ToEnumOrDefault(CountryCode.Usa, ignoreCase: true);

        [XmlElement("countryCode", IsNullable = true)]
        public string? CountryCodeBacking { get; set; }

        [XmlIgnore]
        public LanguageCode Language => LanguageBacking.ToEnumOrDefault(LanguageCode.English, ignoreCase: true);

        [XmlElement("language", IsNullable = true)]
        public string? LanguageBacking { get; set; }

        [XmlIgnore]
        public bool IsCashbackAllowed => IsCashbackAllowedBacking.ToBoolWithDefault(false);

        [XmlElement("isCashbackAllowed", IsNullable = true)]
        public string? IsCashbackAllowedBacking { get; set; }

        [XmlIgnore]
        public bool ConfirmConvenienceFeeAmount =>
            ConfirmConvenienceFeeAmountBacking.ToBoolWithDefault(true);

        [XmlElement("confirmConvenienceFeeAmount", IsNullable = true)]
        public string? ConfirmConvenienceFeeAmountBacking { get; set; }

        [XmlIgnore]
        public bool IsCscSupported => IsCscSupportedBacking.ToBoolWithDefault(false);

        [XmlElement("isCscSupported", IsNullable = true)]
        public string? IsCscSupportedBacking { get; set; }

        [XmlIgnore]
        public bool IsDebitRefundSupported => IsDebitRefundSupportedBacking.ToBoolWithDefault(false);

        [XmlIgnore]
        public bool IsEbtRefundSupported => IsEbtRefundSupportedBacking.ToBoolWithDefault(false);


        [XmlElement("isDebitRefundSupported", IsNullable = true)]
        public string? IsDebitRefundSupportedBacking { get; set; }

        [XmlElement("isEbtRefundSupported", IsNullable = true)]
        public string? IsEbtRefundSupportedBacking { get; set; }

        [XmlIgnore]
        public bool IsDebitSupported => IsDebitSupportedBacking.ToBoolWithDefault(false);

        [XmlElement("isDebitSupported", IsNullable = true)]
        public string? IsDebitSupportedBacking { get; set; }

        [XmlIgnore]
        public bool IsGiftSupported => IsGiftSupportedBacking.ToBoolWithDefault(false);

        [XmlElement("isGiftSupported", IsNullable = true)]
        public string? IsGiftSupportedBacking { get; set; }

        [XmlIgnore]
        public bool IsEbtFoodStampSupported =>
            IsEbtFoodStampSupportedBacking.ToBoolWithDefault(false);

        [XmlElement("isEbtFoodStampSupported", IsNullable = true)]
        public string? IsEbtFoodStampSupportedBacking { get; set; }

        [XmlIgnore]
        public bool IsEbtCashBenefitSupported =>
            IsEbtCashBenefitSupportedBacking.ToBoolWithDefault(false);

        [XmlElement("isEbtCashBenefitSupported", IsNullable = true)]
        public string? IsEbtCashBenefitSupportedBacking { get; set; }

        [XmlIgnore]
        public bool IsTipAllowed => IsTipAllowedBacking.ToBoolWithDefault(false);

        [XmlElement("isTipAllowed", IsNullable = true)]
        public string? IsTipAllowedBacking { get; set; }

        [XmlIgnore]
        public MarketCodeDto MarketCode =>
            MarketCodeBacking.ToEnumOrDefault(MarketCodeDto.Default, ignoreCase: true);

        /// <summary>
        /// Without IsNullable, a null MarketCodeBacking is left out of the written XML instead of
        /// appearing as a nil element.
        /// </summary>
        [XmlElement("marketCode")]
        public string? MarketCodeBacking { get; set; }

        [XmlIgnore]
        public decimal MaximumCashbackAmount => MaximumCashbackAmountBacking.ToDecimalWithDefault(0m);

        [XmlElement("maximumCashbackAmount", IsNullable = true)]
        public string? MaximumCashbackAmountBacking { get; set; }

        [XmlIgnore]
        public SignatureFormat SignatureFormat =>
            SignatureFormatBacking.ToEnumOrDefault(SignatureFormat.PointsLittleEndian, ignoreCase: true);

        [XmlElement("signatureFormat")]
        public string? SignatureFormatBacking { get; set; }

        [XmlElement("tipSelections", IsNullable = true)]
        public string? TipSelections { get; set; }

        /// <summary>
        /// These five backings are non-nullable and start as string.Empty, so a fresh instance
        /// writes them as empty elements; their typed views are declared further down.
        /// </summary>
        [XmlElement("isTipPromptAllowed")]
        public string IsTipPromptAllowedBacking { get; set; } = string.Empty;

        [XmlElement("cardReadRetries")]
        public string CardReadRetriesBacking { get; set; } = string.Empty;

        [XmlElement("contactlessEventDelayTime")]
        public string ContactlessEventDelayTimeBacking { get; set; } = string.Empty;

        [XmlElement("isConfirmTotalAmountScreenDisplayed")]
        public string IsConfirmTotalAmountScreenDisplayedBacking { get; set; } = string.Empty;

        [XmlElement("isConfirmCreditSurchargeScreenDisplayed")]
        public string IsConfirmCreditSurchargeScreenDisplayedBacking { get; set; } = string.Empty;

        [XmlElement("isEmvSupported", IsNullable = true)]
        public string? IsEmvSupportedBacking { get; set; }

        [XmlIgnore]
        public bool IsEmvSupported => IsEmvSupportedBacking.ToBoolWithDefault(false);

        /// <summary>
        /// The element name emvFallbackAllowed differs from the property name; the typed view
        /// passes AllowAfterChipError as its fallback.
        /// </summary>
        [XmlElement("emvFallbackAllowed", IsNullable = true)]
        public string? EmvFallbackBacking { get; set; }

        [XmlIgnore]
        public EmvFallbackDto EmvFallback =>
            EmvFallbackBacking.ToEnumOrDefault(EmvFallbackDto.AllowAfterChipError, ignoreCase: true);

        [XmlElement("isHealthcareSupported", IsNullable = true)]
        public string? IsHealthcareSupportedBacking { get; set; }

        [XmlIgnore]
        public bool IsHealthcareSupported => IsHealthcareSupportedBacking.ToBoolWithDefault(false);

        /// <summary>
        /// Store and Forward have no initializer, so a new instance holds null here until
        /// deserialization or a caller sets them; IsNullable = false leaves a null one out of the
        /// output.
        /// </summary>
        [XmlElement("store", IsNullable = false)]
        public StoreConfigDto Store { get; set; }

        [XmlElement("forward", IsNullable = false)]
        public ForwardConfigDto Forward { get; set; }

        /// <summary>
        /// Both are raw strings with no typed view in this class; IsNullable = false means a null
        /// value is omitted from the XML rather than written as nil.
        /// </summary>
        [XmlElement("processMaestroDebitAidWithOffLinePinCvmAsDebit", IsNullable = false)]
        public string? ProcessMaestroDebitAidWithOffLinePinCvmAsDebit { get; set; }

        [XmlElement("provisionalAmount", IsNullable = false)]
        public string? ProvisionalAmount { get; set; }

        [XmlIgnore]
        public bool IsTipPromptAllowed => IsTipPromptAllowedBacking.ToBoolWithDefault(false);

        // DefaultIntValue 1
        [XmlIgnore]
        public int CardReadRetries => CardReadRetriesBacking.ToIntWithDefault(defaultValue: 1, minimumValue: 1);

        /// <summary>
        /// Passes 1 as the default delay, through a helper separate from the plain decimal one used
        /// for MaximumCashbackAmount.
        /// </summary>
        [XmlIgnore]
        public decimal ContactlessEventDelayTime =>
            ContactlessEventDelayTimeBacking.ToPositiveDecimalWithDefault(1M);

        [XmlIgnore]
        public bool IsConfirmTotalAmountScreenDisplayed =>
            IsConfirmTotalAmountScreenDisplayedBacking.ToBoolWithDefault(true);

        /// <summary>
        /// Unlike the total-amount screen flag above, the credit surcharge screen flag defaults to
        /// false.
        /// </summary>
        [XmlIgnore]
        public bool IsConfirmCreditSurchargeScreenDisplayed =>
            IsConfirmCreditSurchargeScreenDisplayedBacking.ToBoolWithDefault(false);

        [XmlElement("isFleetSupported", IsNullable = true)]
        public string? IsFleetSupportedBacking { get; set; }

        [XmlIgnore]
        public bool IsFleetSupported => IsFleetSupportedBacking.ToBoolWithDefault(false);

        [XmlIgnore]
        public bool IsDynamicCurrencyConversionEnabled =>
            IsDynamicCurrencyConversionEnabledBacking.ToBoolWithDefault(false);

        [XmlElement("isDynamicCurrencyConversionEnabled", IsNullable = true)]
        public string? IsDynamicCurrencyConversionEnabledBacking { get; set; }

        [XmlIgnore]
        public bool IsAmexDebitAllowed => IsAmexDebitAllowedBacking.ToBoolWithDefault(false);

        [XmlElement("isAmexDebitAllowed", IsNullable = true)]
        public string? IsAmexDebitAllowedBacking { get; set; }

        /// <summary>
        /// Maps the parsed MarketCode to a single letter: HotelLodging gives 'H', AutoRental 'A',
        /// FoodRestaurant 'F', DirectMarketing 'T', and every other member, including Default, the
        /// fallback passed to the parser, gives 'R'.
        /// </summary>
        public string GetTerminalCatCode()
        {
            return MarketCode switch
            {
                MarketCodeDto.HotelLodging => "H", 
                MarketCodeDto.AutoRental => "A",
                MarketCodeDto.FoodRestaurant => "F",
                MarketCodeDto.DirectMarketing => "T",
                _ => "R"
            };
        }
    }
}
