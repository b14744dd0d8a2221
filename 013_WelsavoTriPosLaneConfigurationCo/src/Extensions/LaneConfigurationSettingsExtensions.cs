using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using System;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Extensions
{
    /// <summary>
    /// Flattens typed lane settings into text fields. A setting that is unset stays null rather
    /// than becoming a default text value.
    /// </summary>
    public static class LaneConfigurationSettingsExtensions
    {
        /// <summary>
        /// The settings must not be null. The first property read throws a NullReferenceException
        /// before any field is set.
        /// </summary>
        public static LaneConfigurationFields ToLaneConfigurationFields(this LaneConfigurationSettings laneConfigurationSettings)
        {
            var dic = new LaneConfigurationFields();
            // This field holds the numeric value of the enum, not its name. A member whose value
            // is 3 is stored as "3". Readers must parse it as an integer, not as an enum name.
            dic.PreferredAid = laneConfigurationSettings.PreferredAid != null ? Convert.ToString((int)laneConfigurationSettings.PreferredAid) : null;
            dic.RebootTime = laneConfigurationSettings.RebootTime;
            // Nullable bool ToString gives "True" or "False", so readers must compare without
            // regard to case or parse with bool.Parse.
            dic.IsManualEntryAllowed = laneConfigurationSettings.IsManualEntryAllowed?.ToString();
            // Numeric ToString uses the current culture. A decimal value may therefore come out as
            // "12.5" or "12,5", depending on the thread culture when this runs.
            dic.UserInputTimeout = laneConfigurationSettings.UserInputTimeout?.ToString();
            dic.IsDisplayCustomAidScreen = laneConfigurationSettings.IsDisplayCustomAidScreen?.ToString();
            dic.AllowPartialApprovals = laneConfigurationSettings.AllowPartialApprovals?.ToString();
            dic.CheckForDuplicateTransactions = laneConfigurationSettings.CheckForDuplicateTransactions?.ToString();
            dic.ConfirmOriginalAmount = laneConfigurationSettings.ConfirmOriginalAmount?.ToString();
            dic.IsCashbackAllowed = laneConfigurationSettings.IsCashbackAllowed?.ToString();
            // The list is assigned as it is, with no conversion to text.
            dic.CashbackSelections = laneConfigurationSettings.CashbackOptions?.SelectionAmounts;
            // This is null when CashbackOptions, ManualEntry or MaximumAmount is null. The caller
            // cannot tell which level was missing.
            dic.MaximumCashbackAmount = laneConfigurationSettings.CashbackOptions?.ManualEntry?.MaximumAmount?.ToString();
            dic.CashbackAmountIncrement = laneConfigurationSettings.CashbackOptions?.ManualEntry?.AmountIncrement?.ToString();
            // Enum fields are stored by member name, unlike PreferredAid. Enum.GetName returns
            // null for a value with no named member, so an undefined value looks the same as an
            // unset one.
            dic.CreditAvsEntryCondition = laneConfigurationSettings.CreditAvsEntryCondition != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.AvsEntryRequiredType), laneConfigurationSettings.CreditAvsEntryCondition) : null;
            dic.ThresholdAmount = laneConfigurationSettings.ThresholdAmount?.ToString();
            dic.CurrencyCode = laneConfigurationSettings.CurrencyCode != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.CurrencyCodeDto), laneConfigurationSettings.CurrencyCode) : null;
            dic.ConfirmConvenienceFeeAmount = laneConfigurationSettings.ConfirmConvenienceFeeAmount?.ToString();
            dic.IsCSCSupported = laneConfigurationSettings.IsCSCSupported?.ToString();
            dic.IsDebitRefundSupported = laneConfigurationSettings.IsDebitRefundSupported?.ToString();
            dic.IsEbtFoodStampSupported = laneConfigurationSettings.IsEbtFoodStampSupported?.ToString();
            dic.IsEbtRefundSupported = laneConfigurationSettings.IsEbtRefundSupported?.ToString();
            dic.AllowDebit = laneConfigurationSettings.AllowDebit?.ToString();
            dic.IsGiftSupported = laneConfigurationSettings.IsGiftSupported?.ToString();
            dic.IsHealthcareSupported = laneConfigurationSettings.IsHealthcareSupported?.ToString();
            dic.MarketCode = laneConfigurationSettings.MarketCode != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.MarketCodeDto), laneConfigurationSettings.MarketCode) : null;
            dic.IsTipAllowed = laneConfigurationSettings.IsTipAllowed?.ToString();
            // Like CashbackSelections, this is assigned directly rather than turned into text.
            dic.TipSelections = laneConfigurationSettings.TipSelections;
            dic.SignatureFormat = laneConfigurationSettings.SignatureFormat != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.SignatureFormat), laneConfigurationSettings.SignatureFormat) : null;
            dic.IsEmvSupported = laneConfigurationSettings.IsEmvSupported?.ToString();
            dic.EmvFallbackAllowed = laneConfigurationSettings.EmvFallbackAllowed != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.EmvFallbackDto), laneConfigurationSettings.EmvFallbackAllowed) : null;
            dic.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit = laneConfigurationSettings.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit?.ToString();
            dic.ProvisionalAmount = laneConfigurationSettings.ProvisionalAmount?.ToString();
            dic.ContactlessEmvEnabled = laneConfigurationSettings.ContactlessEmvEnabled?.ToString();
            dic.ContactlessMsdEnabled = laneConfigurationSettings.ContactlessMsdEnabled?.ToString();
            dic.QuickChipEnabled = laneConfigurationSettings.QuickChipEnabled?.ToString();
            // ToString on the nullable is only reached when a value is present, so this matches
            // the ?.ToString() form used elsewhere.
            dic.QuickChipDataLifetime = laneConfigurationSettings.QuickChipDataLifetime != null ? laneConfigurationSettings.QuickChipDataLifetime.ToString() : null;
            dic.IsEbtCashBenefitSupported = laneConfigurationSettings.IsEbtCashBenefitSupported?.ToString();
            dic.Processor = laneConfigurationSettings.Processor != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.ProcessorName), laneConfigurationSettings.Processor) : null;
            dic.CountryCode = laneConfigurationSettings.CountryCode != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.CountryCode), laneConfigurationSettings.CountryCode) : null;
            dic.Language = laneConfigurationSettings.Language != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.LanguageCode), laneConfigurationSettings.Language) : null;
            dic.IsTipPromptAllowed = laneConfigurationSettings.IsTipPromptAllowed?.ToString();
            dic.IsConfirmTotalAmountScreenDisplayed = laneConfigurationSettings.IsConfirmTotalAmountScreenDisplayed?.ToString();
            dic.IsConfirmCreditSurchargeScreenDisplayed = laneConfigurationSettings.IsConfirmCreditSurchargeScreenDisplayed?.ToString();
            dic.ContactlessEventDelayTime = laneConfigurationSettings.ContactlessEventDelayTime?.ToString();
            dic.IsFleetSupported = laneConfigurationSettings.IsFleetSupported?.ToString();
            dic.LaneLockingEnabled = laneConfigurationSettings.LaneLockingEnabled?.ToString();
            dic.IsDynamicCurrencyConversionEnabled = laneConfigurationSettings?.IsDynamicCurrencyConversionEnabled?.ToString();
            dic.PinPadType = laneConfigurationSettings.PinPadType?.ToString();
            dic.IsAmexDebitAllowed= laneConfigurationSettings.IsAmexDebitAllowed?.ToString(); 
            return dic;
        }
    }
}
