/*
 * Produces a new TransactionSetting for a configuration update. Each value comes from the request
 * when it supplies one and otherwise from the current TransactionConfig. Nullable flags and
 * numbers fall back with ??. Enum fields go through ToString and ToEnumOrDefault with the current
 * value as fallback. Helpers rebuild the tip, cashback, store and forward settings, and the tip
 * and cashback helpers return null when the request gives nothing.
 */
using System.Text;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;

namespace TriPos.Api.Common
{
    /// <summary>
    ///     Merges recieved configurations with the current transaction configuration.
    /// </summary>
    public class TransactionConfigBuilder : IConfigBuilder<TransactionConfig, UpdateTransactionConfigurationRequest, TransactionSetting>
    {
        /// <summary>
        /// Both arguments are dereferenced without checks, so each must be non-null.
        /// </summary>
        public TransactionSetting MergeConfig(TransactionConfig transactionConfig, UpdateTransactionConfigurationRequest request)
        {
            TransactionSetting processConfigSettings = new TransactionSetting();

            processConfigSettings.AllowPartialApprovals = request.AllowPartialApprovals ?? transactionConfig.AllowPartialApprovals;
            processConfigSettings.CashBackIncrement = request.CashBackIncrement ?? transactionConfig.CashbackAmountIncrement;
            // If CashBackSelections is null or empty, the helper returns null and the current
            // string is kept. Sending only OtherCashBackSelection therefore changes nothing.
            processConfigSettings.CashBackSelections = ConstructCashbackString(request.CashBackSelections, request.OtherCashBackSelection) ?? transactionConfig.CashbackSelections;
            processConfigSettings.CheckForDuplicateTransactions = request.CheckForDuplicateTransactions ?? transactionConfig.CheckForDuplicateTransactions;
            processConfigSettings.ConfirmConvenienceFeeAmount = request.ConfirmConvenienceFeeAmount ?? transactionConfig.ConfirmConvenienceFeeAmount;
            processConfigSettings.ConfirmOriginalAmount = request.ConfirmOriginalAmount ?? transactionConfig.ConfirmOriginalAmount;
            // A null nullable enum gives an empty string from ToString, which leaves the result to
            // ToEnumOrDefault with the current value as its fallback. The same pattern repeats for
            // the other enum fields.
            processConfigSettings.CreditAvsEntryCondition = request.CreditAvsEntryCondition.ToString().ToEnumOrDefault(transactionConfig.CreditAvsEntryCondition, true);
            processConfigSettings.CreditSaleSignatureThresholdAmount = request.CreditSaleSignatureThresholdAmount ?? (double)transactionConfig.CreditSaleSignatureThresholdAmount;
            processConfigSettings.CurrencyCode = request.CurrencyCode.ToString().ToEnumOrDefault(transactionConfig.CurrencyCode, true);
            processConfigSettings.EmvFallbackAllowed = request.EmvFallbackAllowed.ToString().ToEnumOrDefault(transactionConfig.EmvFallback, true);
            processConfigSettings.IsCashBackAllowed = request.IsCashBackAllowed ?? transactionConfig.IsCashbackAllowed;
            processConfigSettings.IsCscSupported = request.IsCscSupported ?? transactionConfig.IsCscSupported;
            processConfigSettings.IsDebitRefundSupported = request.IsDebitRefundSupported ?? transactionConfig.IsDebitRefundSupported;
            processConfigSettings.IsEbtRefundSupported = request.IsEbtRefundSupported ?? transactionConfig.IsEbtRefundSupported;
            processConfigSettings.IsDebitSupported = request.IsDebitSupported ?? transactionConfig.IsDebitSupported;
            processConfigSettings.IsEmvSupported = request.IsEmvSupported ?? transactionConfig.IsEmvSupported;
            processConfigSettings.IsGiftSupported = request.IsGiftSupported ?? transactionConfig.IsGiftSupported;
            processConfigSettings.IsEbtFoodStampSupported = request.IsEbtFoodStampSupported ?? transactionConfig.IsEbtFoodStampSupported;
            processConfigSettings.IsEbtCashBenefitSupported = request.IsEbtCashBenefitSupported ?? transactionConfig.IsEbtCashBenefitSupported;
            processConfigSettings.IsHealthcareSupported = request.IsHealthcareSupported ?? transactionConfig.IsHealthcareSupported;
            processConfigSettings.IsTipAllowed = request.IsTipAllowed ?? transactionConfig.IsTipAllowed;
            processConfigSettings.MarketCode = request.MarketCode.ToString().ToEnumOrDefault(transactionConfig.MarketCode, true);
            // The cast to int? truncates a fractional value toward zero, so 20.75 becomes 20.
            processConfigSettings.MaximumCashbackAmount = (int?)(request.MaximumCashbackAmount ?? transactionConfig.MaximumCashbackAmount);
            processConfigSettings.SignatureFormat = request.SignatureFormat ?? transactionConfig.SignatureFormat;
            // A null result from the helper means no tip input was sent, so the current tip string
            // is kept.
            processConfigSettings.TipSelections = MapTipSelection(request.PercentageTipSelections, request.DecimalTipSelections, request.NoneTipSelection) ?? transactionConfig.TipSelections;
            processConfigSettings.CardReadRetries = request.CardReadRetries ?? transactionConfig.CardReadRetries;
            // Store and Forward are always rebuilt as new objects. The current Store and Forward
            // are read whenever a request field is null, so they must be non-null in that case.
            processConfigSettings.Store = MapStoreConfig(request.Store, transactionConfig.Store);
            processConfigSettings.Forward = MapForwardConfig(request.Forward, transactionConfig.Forward);
            processConfigSettings.IsFleetSupported = request.IsFleetSupported ?? transactionConfig.IsFleetSupported;
            processConfigSettings.IsDynamicCurrencyConversionEnabled = request.IsDynamicCurrencyConversionEnabled ?? transactionConfig.IsDynamicCurrencyConversionEnabled;
            processConfigSettings.IsAmexDebitAllowed = request.IsAmexDebitAllowed ?? transactionConfig.IsAmexDebitAllowed;
            return processConfigSettings;
        }

        private static string MapTipSelection(double[] percentageTipSelections, double[] decimalTipSelections, bool? hasNoneTipSelection)
        {
            // Null is returned only when all three inputs are unset. An explicit false for the
            // none flag counts as set and alone yields "other".
            if (percentageTipSelections.IsEmptyOrNull() && decimalTipSelections.IsEmptyOrNull() && !hasNoneTipSelection.HasValue)
            {
                return null;
            }
            // A non-null percentage array wins, even an empty one, and the decimals are then
            // ignored. For example, percentages {10,15} with none true give "10%,15%,none", while
            // decimals {1,2} with none unset give "1,2,other".
            var selectionArray = percentageTipSelections ?? decimalTipSelections ?? new double[0];
            var percentChar = percentageTipSelections == null ? "," : "%,";
            var tipSelections = new StringBuilder(string.Empty);
            foreach (var selection in selectionArray)
            {
                tipSelections.Append(selection);
                tipSelections.Append(percentChar);
            }
            tipSelections.Append(hasNoneTipSelection.GetValueOrDefault() ? "none" : "other");
            return tipSelections.ToString();
        }

        private static string ConstructCashbackString(int[] cashSelections, bool? otherSelection)
        {
            // For example, {5,10,20} with other true gives "5,10,20,other". The word "other" is
            // appended only after at least one amount.
            if (cashSelections.IsEmptyOrNull())
            {
                return null;
            }
            var cashbackString = new StringBuilder(string.Empty);
            const char comma = ',';
            // The delimiter starts empty and becomes a comma after the first amount, so no leading
            // comma is written.
            var delimiter = string.Empty;
            foreach (var selection in cashSelections)
            {
                cashbackString.Append(delimiter);
                cashbackString.Append(selection);
                delimiter = comma.ToString();
            }
            if (otherSelection.GetValueOrDefault())
            {
                cashbackString.Append(comma);
                cashbackString.Append("other");
            }
            return cashbackString.ToString();
        }

        private static StoreConfigDto MapStoreConfig(TransactionStoreConfiguration storeRequest, StoreConfigDto currentConfigValue)
        {
            // Each field falls back separately. A request carrying only a limit keeps the current
            // store mode, written as its StoreForwardModeDto name.
            return new StoreConfigDto
            {
                StoreModeBacking = storeRequest?.StoreMode?.ToString() ?? System.Enum.GetName(typeof(StoreForwardModeDto), currentConfigValue.StoreMode),
                UnprocessedTotalAmountLimit = storeRequest?.UnprocessedTotalAmountLimit ?? currentConfigValue.UnprocessedTotalAmountLimit
            };
        }

        private static ForwardConfigDto MapForwardConfig(TransactionForwardConfiguration forwardRequest, ForwardConfigDto currentConfigValue)
        {
            // A missing request or mode keeps the current forward mode, written as its
            // StoreForwardModeDto name.
            return new ForwardConfigDto
            {
                ForwardModeBacking = forwardRequest?.ForwardMode?.ToString() ?? System.Enum.GetName(typeof(StoreForwardModeDto), currentConfigValue.ForwardMode)
            };
        }
    }
}
