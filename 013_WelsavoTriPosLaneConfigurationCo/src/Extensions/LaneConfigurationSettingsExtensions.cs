/*
 * Flattens a lane configuration settings object into a new LaneConfigurationFields object whose
 * members are mostly text. A single extension method builds the fields object and fills it one
 * member at a time. Nullable flags and numbers go through ToString, and enum-like settings become
 * member names via Enum.GetName against the shared TriPos enum types. A few values are assigned
 * without conversion. A setting that is absent stays null in the output rather than turning into
 * an empty string or a default.
 */
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using System;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Extensions
{
    public static class LaneConfigurationSettingsExtensions
    {
        /// <summary>
        /// Reads each source member once and only writes to the new fields object. The input must
        /// not be null, because the first member access on it would throw a NullReferenceException.
        /// </summary>
        public static LaneConfigurationFields ToLaneConfigurationFields(this LaneConfigurationSettings laneConfigurationSettings)
        {
            var laneConfigurationFields = new LaneConfigurationFields();
            // Unlike the named enum settings further down, PreferredAid is written as its integer
            // value, so a value of 3 becomes "3" rather than a member name.
            laneConfigurationFields.PreferredAid = laneConfigurationSettings.PreferredAid != null ? Convert.ToString((int)laneConfigurationSettings.PreferredAid) : null;
            laneConfigurationFields.RebootTime = laneConfigurationSettings.RebootTime;
            // A nullable bool converts to "True" or "False" when set, and to null when unset;
            // every flag below follows the same pattern.
            laneConfigurationFields.IsManualEntryAllowed = laneConfigurationSettings.IsManualEntryAllowed?.ToString();
            laneConfigurationFields.UserInputTimeout = laneConfigurationSettings.UserInputTimeout?.ToString();
            laneConfigurationFields.IsDisplayCustomAidScreen = laneConfigurationSettings.IsDisplayCustomAidScreen?.ToString();
            laneConfigurationFields.AllowPartialApprovals = laneConfigurationSettings.AllowPartialApprovals?.ToString();
            laneConfigurationFields.CheckForDuplicateTransactions = laneConfigurationSettings.CheckForDuplicateTransactions?.ToString();
            laneConfigurationFields.ConfirmOriginalAmount = laneConfigurationSettings.ConfirmOriginalAmount?.ToString();
            laneConfigurationFields.IsCashbackAllowed = laneConfigurationSettings.IsCashbackAllowed?.ToString();
            // Copied without conversion; it is null when CashbackOptions is absent.
            laneConfigurationFields.CashbackSelections = laneConfigurationSettings.CashbackOptions?.SelectionAmounts;
            // The null-conditional chain yields null if CashbackOptions, ManualEntry or
            // MaximumAmount is missing, so a partially filled cashback block does not throw.
            laneConfigurationFields.MaximumCashbackAmount = laneConfigurationSettings.CashbackOptions?.ManualEntry?.MaximumAmount?.ToString();
            laneConfigurationFields.CashbackAmountIncrement = laneConfigurationSettings.CashbackOptions?.ManualEntry?.AmountIncrement?.ToString();
            // Enum.GetName returns the member name, so an AvsEntryRequiredType value is stored by
            // name rather than by number. A value with no named member yields null, which looks
            // the same as an unset setting.
            laneConfigurationFields.CreditAvsEntryCondition = laneConfigurationSettings.CreditAvsEntryCondition != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.AvsEntryRequiredType), laneConfigurationSettings.CreditAvsEntryCondition) : null;
            laneConfigurationFields.ThresholdAmount = laneConfigurationSettings.ThresholdAmount?.ToString();
            laneConfigurationFields.CurrencyCode = laneConfigurationSettings.CurrencyCode != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.CurrencyCodeDto), laneConfigurationSettings.CurrencyCode) : null;
            laneConfigurationFields.ConfirmConvenienceFeeAmount = laneConfigurationSettings.ConfirmConvenienceFeeAmount?.ToString();
            laneConfigurationFields.IsCSCSupported = laneConfigurationSettings.IsCSCSupported?.ToString();
            laneConfigurationFields.IsDebitRefundSupported = laneConfigurationSettings.IsDebitRefundSupported?.ToString();
            laneConfigurationFields.IsEbtFoodStampSupported = laneConfigurationSettings.IsEbtFoodStampSupported?.ToString();
            laneConfigurationFields.IsEbtRefundSupported = laneConfigurationSettings.IsEbtRefundSupported?.ToString();
            laneConfigurationFields.AllowDebit = laneConfigurationSettings.AllowDebit?.ToString();
            laneConfigurationFields.IsGiftSupported = laneConfigurationSettings.IsGiftSupported?.ToString();
            laneConfigurationFields.IsHealthcareSupported = laneConfigurationSettings.IsHealthcareSupported?.ToString();
            // Same name-based conversion as the other enum settings, here against MarketCodeDto.
            laneConfigurationFields.MarketCode = laneConfigurationSettings.MarketCode != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.MarketCodeDto), laneConfigurationSettings.MarketCode) : null;
            laneConfigurationFields.IsTipAllowed = laneConfigurationSettings.IsTipAllowed?.ToString();
            // Like CashbackSelections, tip selections pass through as they are, with no string
            // conversion.
            laneConfigurationFields.TipSelections = laneConfigurationSettings.TipSelections;
            laneConfigurationFields.SignatureFormat = laneConfigurationSettings.SignatureFormat != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.SignatureFormat), laneConfigurationSettings.SignatureFormat) : null;
            laneConfigurationFields.IsEmvSupported = laneConfigurationSettings.IsEmvSupported?.ToString();
            // EmvFallbackAllowed is stored as an EmvFallbackDto member name, not as a "True" or
            // "False" flag.
            laneConfigurationFields.EmvFallbackAllowed = laneConfigurationSettings.EmvFallbackAllowed != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.EmvFallbackDto), laneConfigurationSettings.EmvFallbackAllowed) : null;
            laneConfigurationFields.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit = laneConfigurationSettings.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit?.ToString();
            laneConfigurationFields.ProvisionalAmount = laneConfigurationSettings.ProvisionalAmount?.ToString();
            laneConfigurationFields.ContactlessEmvEnabled = laneConfigurationSettings.ContactlessEmvEnabled?.ToString();
            laneConfigurationFields.ContactlessMsdEnabled = laneConfigurationSettings.ContactlessMsdEnabled?.ToString();
            laneConfigurationFields.QuickChipEnabled = laneConfigurationSettings.QuickChipEnabled?.ToString();
            // The explicit null test gives the same result as the null-conditional form used
            // elsewhere: null in, null out, otherwise ToString of the value.
            laneConfigurationFields.QuickChipDataLifetime = laneConfigurationSettings.QuickChipDataLifetime != null ? laneConfigurationSettings.QuickChipDataLifetime.ToString() : null;
            laneConfigurationFields.IsEbtCashBenefitSupported = laneConfigurationSettings.IsEbtCashBenefitSupported?.ToString();
            // Processor, country and language are each resolved against their own shared enum
            // type. Passing a value of another enum type to Enum.GetName throws an
            // ArgumentException.
            laneConfigurationFields.Processor = laneConfigurationSettings.Processor != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.ProcessorName), laneConfigurationSettings.Processor) : null;
            laneConfigurationFields.CountryCode = laneConfigurationSettings.CountryCode != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.CountryCode), laneConfigurationSettings.CountryCode) : null;
            laneConfigurationFields.Language = laneConfigurationSettings.Language != null ? Enum.GetName(typeof(global::TriPos.Shared.Common.LanguageCode), laneConfigurationSettings.Language) : null;
            laneConfigurationFields.IsTipPromptAllowed = laneConfigurationSettings.IsTipPromptAllowed?.ToString();
            laneConfigurationFields.IsConfirmTotalAmountScreenDisplayed = laneConfigurationSettings.IsConfirmTotalAmountScreenDisplayed?.ToString();
            laneConfigurationFields.IsConfirmCreditSurchargeScreenDisplayed = laneConfigurationSettings.IsConfirmCreditSurchargeScreenDisplayed?.ToString();
            laneConfigurationFields.ContactlessEventDelayTime = laneConfigurationSettings.ContactlessEventDelayTime?.ToString();
            laneConfigurationFields.IsFleetSupported = laneConfigurationSettings.IsFleetSupported?.ToString();
            laneConfigurationFields.LaneLockingEnabled = laneConfigurationSettings.LaneLockingEnabled?.ToString();
            laneConfigurationFields.IsDynamicCurrencyConversionEnabled = laneConfigurationSettings?.IsDynamicCurrencyConversionEnabled?.ToString();
            // PinPadType is assigned without conversion, unlike the neighbouring flag settings.
            laneConfigurationFields.PinPadType = laneConfigurationSettings.PinPadType;
            laneConfigurationFields.IsAmexDebitAllowed= laneConfigurationSettings.IsAmexDebitAllowed?.ToString(); 
            // The caller receives a fresh object each time. Later changes to the settings are not
            // reflected in fields already converted to strings.
            return laneConfigurationFields;
        }
    }
}
