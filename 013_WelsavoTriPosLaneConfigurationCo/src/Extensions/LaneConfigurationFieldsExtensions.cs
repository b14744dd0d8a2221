using System;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Extensions
{
    public static class LaneConfigurationFieldsExtensions
    {
        /// <summary>
        /// A new settings object is built each call and the source is only read; a null source
        /// throws NullReferenceException at the first property read.
        /// </summary>
        public static LaneConfigurationSettings ToLaneConfigurationSettings(this LaneConfigurationFields laneConfigurationFields)
        {
            var laneConfigurationSettings = new LaneConfigurationSettings();

            // PreferredAid is the only enum guarded against null, which maps to a null property.
            // Enum.Parse with ignoreCase true matches a member name in any casing and also accepts
            // a numeric string.
            laneConfigurationSettings.PreferredAid = laneConfigurationFields.PreferredAid == null ? default(PreferredAid?) : (PreferredAid)Enum.Parse(typeof(PreferredAid) , laneConfigurationFields.PreferredAid, true);
            laneConfigurationSettings.RebootTime = laneConfigurationFields.RebootTime;
            // Convert.ToBoolean turns a null string into false and accepts "true" or "FALSE" in
            // any case. Other text such as "1" or "yes" throws FormatException. The same holds for
            // every boolean line below.
            laneConfigurationSettings.IsManualEntryAllowed = Convert.ToBoolean(laneConfigurationFields.IsManualEntryAllowed);
            // Convert.ToInt32 maps null to 0, throws FormatException on text like "30.5" and
            // OverflowException past the int range.
            laneConfigurationSettings.UserInputTimeout = Convert.ToInt32(laneConfigurationFields.UserInputTimeout);
            laneConfigurationSettings.IsDisplayCustomAidScreen = Convert.ToBoolean(laneConfigurationFields.IsDisplayCustomAidScreen);
            laneConfigurationSettings.AllowPartialApprovals = Convert.ToBoolean(laneConfigurationFields.AllowPartialApprovals);
            laneConfigurationSettings.CheckForDuplicateTransactions = Convert.ToBoolean(laneConfigurationFields.CheckForDuplicateTransactions);
            laneConfigurationSettings.ConfirmOriginalAmount = Convert.ToBoolean(laneConfigurationFields.ConfirmOriginalAmount);
            laneConfigurationSettings.IsCashbackAllowed = Convert.ToBoolean(laneConfigurationFields.IsCashbackAllowed);
            // Cashback options are always created, even when cashback is off. Null increment or
            // maximum text becomes 0.
            laneConfigurationSettings.CashbackOptions = new LaneConfigCashbackOptions
            {
                // no conversion required, string; selection amount
                SelectionAmounts = laneConfigurationFields.CashbackSelections,
                ManualEntry = new LaneConfigCashbackManualEntry
                {
                    AmountIncrement = Convert.ToInt32(laneConfigurationFields.CashbackAmountIncrement),
                    MaximumAmount = Convert.ToInt32(laneConfigurationFields.MaximumCashbackAmount)
                }
            };
            // Without a null guard, a missing value makes Enum.Parse throw ArgumentNullException
            // and aborts the conversion. The same applies to CurrencyCode, MarketCode,
            // SignatureFormat, EmvFallbackAllowed, CountryCode, Language and Processor.
            laneConfigurationSettings.CreditAvsEntryCondition = (AvsEntryRequiredType)Enum.Parse(typeof(AvsEntryRequiredType) , laneConfigurationFields.CreditAvsEntryCondition, true);
            laneConfigurationSettings.ThresholdAmount = Convert.ToDouble(laneConfigurationFields.ThresholdAmount);
            laneConfigurationSettings.CurrencyCode = (CurrencyCodeDto)Enum.Parse(typeof(CurrencyCodeDto), laneConfigurationFields.CurrencyCode, true);
            laneConfigurationSettings.ConfirmConvenienceFeeAmount = Convert.ToBoolean(laneConfigurationFields.ConfirmConvenienceFeeAmount);
            laneConfigurationSettings.IsCSCSupported = Convert.ToBoolean(laneConfigurationFields.IsCSCSupported);
            laneConfigurationSettings.IsDebitRefundSupported = Convert.ToBoolean(laneConfigurationFields.IsDebitRefundSupported);
            laneConfigurationSettings.IsEbtFoodStampSupported = Convert.ToBoolean(laneConfigurationFields.IsEbtFoodStampSupported);
            laneConfigurationSettings.IsEbtRefundSupported = Convert.ToBoolean(laneConfigurationFields.IsEbtRefundSupported);
            laneConfigurationSettings.AllowDebit = Convert.ToBoolean(laneConfigurationFields.AllowDebit);
            laneConfigurationSettings.IsGiftSupported = Convert.ToBoolean(laneConfigurationFields.IsGiftSupported);
            laneConfigurationSettings.IsHealthcareSupported = Convert.ToBoolean(laneConfigurationFields.IsHealthcareSupported);
            laneConfigurationSettings.MarketCode = (MarketCodeDto)Enum.Parse(typeof(MarketCodeDto), laneConfigurationFields.MarketCode, true);
            // Tip selections stay raw text, with no parsing or validation.
            laneConfigurationSettings.TipSelections = laneConfigurationFields.TipSelections;
            laneConfigurationSettings.SignatureFormat = (SignatureFormat)Enum.Parse(typeof(SignatureFormat) , laneConfigurationFields.SignatureFormat, true);
            laneConfigurationSettings.IsEmvSupported = Convert.ToBoolean(laneConfigurationFields.IsEmvSupported);
            laneConfigurationSettings.EmvFallbackAllowed = (EmvFallbackDto)Enum.Parse(typeof(EmvFallbackDto) , laneConfigurationFields.EmvFallbackAllowed, true);
            laneConfigurationSettings.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit = Convert.ToBoolean(laneConfigurationFields.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit);
            laneConfigurationSettings.ProvisionalAmount = Convert.ToDouble(laneConfigurationFields.ProvisionalAmount);
            laneConfigurationSettings.ContactlessEmvEnabled = Convert.ToBoolean(laneConfigurationFields.ContactlessEmvEnabled);
            laneConfigurationSettings.ContactlessMsdEnabled = Convert.ToBoolean(laneConfigurationFields.ContactlessMsdEnabled);
            laneConfigurationSettings.QuickChipEnabled = Convert.ToBoolean(laneConfigurationFields.QuickChipEnabled);
            // Convert.ToUInt32 rejects negative text such as "-1" with OverflowException; null
            // gives 0.
            laneConfigurationSettings.QuickChipDataLifetime = Convert.ToUInt32(laneConfigurationFields.QuickChipDataLifetime);
            laneConfigurationSettings.IsEbtCashBenefitSupported = Convert.ToBoolean(laneConfigurationFields.IsEbtCashBenefitSupported);
            laneConfigurationSettings.IsTipAllowed = Convert.ToBoolean(laneConfigurationFields.IsTipAllowed);
            laneConfigurationSettings.CountryCode = (CountryCode)Enum.Parse(typeof(CountryCode), laneConfigurationFields.CountryCode, true);
            laneConfigurationSettings.Language = (LanguageCode)Enum.Parse(typeof(LanguageCode), laneConfigurationFields.Language, true);
            laneConfigurationSettings.Processor = (ProcessorName)Enum.Parse(typeof(ProcessorName), laneConfigurationFields.Processor, true);
            laneConfigurationSettings.IsTipPromptAllowed = Convert.ToBoolean(laneConfigurationFields.IsTipPromptAllowed);
            laneConfigurationSettings.IsConfirmTotalAmountScreenDisplayed = Convert.ToBoolean(laneConfigurationFields.IsConfirmTotalAmountScreenDisplayed);
            laneConfigurationSettings.IsConfirmCreditSurchargeScreenDisplayed = Convert.ToBoolean(laneConfigurationFields.IsConfirmCreditSurchargeScreenDisplayed);
            laneConfigurationSettings.ContactlessEventDelayTime = Convert.ToDouble(laneConfigurationFields.ContactlessEventDelayTime);
            laneConfigurationSettings.IsFleetSupported = Convert.ToBoolean(laneConfigurationFields.IsFleetSupported);
            // A null source value becomes false here. The settings flag read by
            // IsLaneLockingEnabled is therefore never null when it comes from this method.
            laneConfigurationSettings.LaneLockingEnabled = Convert.ToBoolean(laneConfigurationFields.LaneLockingEnabled);
            laneConfigurationSettings.IsDynamicCurrencyConversionEnabled = Convert.ToBoolean(laneConfigurationFields.IsDynamicCurrencyConversionEnabled);
            laneConfigurationSettings.PinPadType = laneConfigurationFields.PinPadType;
            laneConfigurationSettings.IsAmexDebitAllowed = Convert.ToBoolean(laneConfigurationFields.IsAmexDebitAllowed);
            // Every bool and number property is non-null on return. PreferredAid, RebootTime,
            // TipSelections, PinPadType and the cashback SelectionAmounts may still be null.
            return laneConfigurationSettings;
        }
    }
}
