/*
 * Holds every lane setting as plain text, the form carried in the request and response DTOs.
 * ToLaneConfigurationSettings parses these strings into typed values, so each one must match what
 * its converter expects.
 */
namespace Welsavo.TriPos.LaneConfiguration.Contracts.Models
{
    public class LaneConfigurationFields
    {
        /// <summary>
        /// Boolean fields like this one must hold "true" or "false" in any case, or null, which
        /// reads as false.
        /// </summary>
        public string ContactlessEmvEnabled { get; set; }
        public string ContactlessMsdEnabled { get; set; }
        /// <summary>
        /// Must name a PreferredAid member or number in any casing; null is allowed and stays null.
        /// </summary>
        public string PreferredAid { get; set; }
        public string QuickChipEnabled { get; set; }
        /// <summary>
        /// Must be non-negative integer text within uint range, or null for 0.
        /// </summary>
        public string QuickChipDataLifetime { get; set; }
        /// <summary>
        /// Passed through as text with no parsing.
        /// </summary>
        public string RebootTime { get; set; }
        public string IsManualEntryAllowed { get; set; }
        public string UserInputTimeout { get; set; }
        public string IsDisplayCustomAidScreen { get; set; }
        public string AllowPartialApprovals { get; set; }
        public string CheckForDuplicateTransactions { get; set; }
        public string ConfirmOriginalAmount { get; set; }
        public string IsCashbackAllowed { get; set; }
        /// <summary>
        /// Copied as-is into the cashback SelectionAmounts.
        /// </summary>
        public string CashbackSelections { get; set; }
        public string CashbackAmountIncrement { get; set; }
        public string MaximumCashbackAmount { get; set; }
        /// <summary>
        /// Must name an AvsEntryRequiredType member; null or unknown text makes conversion throw.
        /// </summary>
        public string CreditAvsEntryCondition { get; set; }
        /// <summary>
        /// Decimal text read with the current culture, so "1.5" is only safe where the point is the
        /// decimal separator.
        /// </summary>
        public string ThresholdAmount { get; set; }
        public string CurrencyCode { get; set; }
        public string ConfirmConvenienceFeeAmount { get; set; }
        public string IsCSCSupported { get; set; }
        public string IsDebitRefundSupported { get; set; }
        public string IsEbtFoodStampSupported { get; set; }
        public string IsEbtCashBenefitSupported { get; set; }
        public string IsEbtRefundSupported { get; set; }
        public string AllowDebit { get; set; }
        public string IsGiftSupported { get; set; }
        public string IsHealthcareSupported { get; set; }
        public string MarketCode { get; set; }
        public string IsTipAllowed { get; set; }
        public string TipSelections { get; set; }
        public string SignatureFormat { get; set; }
        public string IsEmvSupported { get; set; }
        public string EmvFallbackAllowed { get; set; }
        public string ProcessMaestroDebitAidWithOffLinePinCvmAsDebit { get; set; }
        public string ProvisionalAmount { get; set; }
        public string Processor { get; set; }
        public string CountryCode { get; set; }
        public string Language { get; set; }
        public string IsTipPromptAllowed { get; set; }
        public string IsConfirmTotalAmountScreenDisplayed { get; set; }
        public string ContactlessEventDelayTime { get; set; }
        public string IsFleetSupported { get; set; }
        public string IsConfirmCreditSurchargeScreenDisplayed { get; set; }
        /// <summary>
        /// After conversion, this value feeds the result of IsLaneLockingEnabled.
        /// </summary>
        public string LaneLockingEnabled { get; set; }
        public string PinPadType { get; set; }
        public string IsDynamicCurrencyConversionEnabled { get; set; }
        public string IsAmexDebitAllowed { get; set; }
    }
}
