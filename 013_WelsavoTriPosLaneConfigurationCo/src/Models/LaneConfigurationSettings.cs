/*
 * Typed lane settings built by ToLaneConfigurationSettings and serializable to JSON. Nearly every
 * value is nullable, so an unset setting can be told apart from false or zero. CashbackOptions
 * groups the cashback values in a nested object.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Models
{
    public class LaneConfigurationSettings
    {
        /// <summary>
        /// The empty constructor leaves every property null, including CashbackOptions. Values only
        /// appear once set, as ToLaneConfigurationSettings does.
        /// </summary>
        public LaneConfigurationSettings()
        {
        }

        /// <summary>
        /// Stays null when the source text was null; the only enum here that conversion can leave
        /// unset.
        /// </summary>
        public PreferredAid? PreferredAid { get; set; }

        public string RebootTime { get; set; }

        public bool? IsManualEntryAllowed { get; set; }

        public int? UserInputTimeout { get; set; }

        public bool? IsDisplayCustomAidScreen { get; set; }

        public bool? AllowPartialApprovals { get; set; }

        public bool? CheckForDuplicateTransactions { get; set; }

        public bool? ConfirmOriginalAmount { get; set; }

        public bool? IsCashbackAllowed { get; set; }

        /// <summary>
        /// Always non-null after conversion, even when IsCashbackAllowed is false.
        /// </summary>
        public LaneConfigCashbackOptions CashbackOptions { get; set; }

        public AvsEntryRequiredType? CreditAvsEntryCondition { get; set; }

        /// <summary>
        /// Parsed from text with the current culture.
        /// </summary>
        public double? ThresholdAmount { get; set; }

        public CurrencyCodeDto? CurrencyCode { get; set; }

        public bool? ConfirmConvenienceFeeAmount { get; set; }

        public bool? IsCSCSupported { get; set; }

        public bool? IsDebitRefundSupported { get; set; }

        public bool? IsEbtFoodStampSupported { get; set; }

        public bool? IsEbtCashBenefitSupported { get; set; }

        public bool? IsEbtRefundSupported { get; set; }

        public bool? AllowDebit { get; set; }

        public bool? IsGiftSupported { get; set; }

        public bool? IsHealthcareSupported { get; set; }

        public MarketCodeDto? MarketCode { get; set; }

        public bool? IsTipAllowed { get; set; }

        public string TipSelections { get; set; }

        public SignatureFormat? SignatureFormat { get; set; }

        public bool? IsEmvSupported { get; set; }

        public EmvFallbackDto? EmvFallbackAllowed { get; set; }

        public bool? ProcessMaestroDebitAidWithOffLinePinCvmAsDebit { get; set; }

        public double? ProvisionalAmount { get; set; }

        public bool? ContactlessEmvEnabled { get; set; }

        public bool? ContactlessMsdEnabled { get; set; }

        public bool? QuickChipEnabled { get; set; }

        /// <summary>
        /// Unsigned, so a negative source value cannot be stored and fails during conversion.
        /// </summary>
        public uint? QuickChipDataLifetime { get; set; }

        public ProcessorName? Processor { get; set; }

        public CountryCode? CountryCode { get; set; }

        public LanguageCode? Language { get; set; }

        public bool? IsTipPromptAllowed { get; set; }

        public bool? IsConfirmTotalAmountScreenDisplayed { get; set; }

        public bool? IsConfirmCreditSurchargeScreenDisplayed { get; set; }

        public double? ContactlessEventDelayTime { get; set; }

        public bool? IsFleetSupported { get; set; }

        /// <summary>
        /// IsLaneLockingEnabled reads this flag; conversion never leaves it null.
        /// </summary>
        public bool? LaneLockingEnabled { get; set; }

        public bool? IsDynamicCurrencyConversionEnabled { get; set; }

        /// <summary>
        /// Kept as free text rather than an enum.
        /// </summary>
        public string PinPadType { get; set; }

        public bool? IsAmexDebitAllowed { get; set; }

        #region Methods

        /// <summary>
        /// ToJson implementation
        /// </summary>
        public string ToJsonString()
        {
            // Uses Json.NET default settings: null properties are written as null, enums as their
            // numeric values, and names exactly as declared.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        #endregion
    }
}
