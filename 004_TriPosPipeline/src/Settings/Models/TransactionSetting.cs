/*
 * Holds the transaction-level options: partial approvals, cash back, tips, supported card types,
 * signature rules, EMV fallback, currency and market codes, and the store and forward settings.
 * Most value options are nullable, so an unset option can be told apart from false or zero.
 * IsHealthcareSupported and IsFleetSupported are plain bools that default to false. The
 * reference-typed members, such as the selection strings, EmvFallbackAllowed, Store and Forward,
 * default to null.
 */
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Settings.Models
{
    public class TransactionSetting
    {
        public bool? AllowPartialApprovals { get; set; }
        public bool? ConfirmOriginalAmount { get; set; }
        public bool? PromptToRemoveCardAtTransactionStart { get; set; }
        public AvsEntryRequiredType? CreditAvsEntryCondition { get; set; }
        public bool? CheckForDuplicateTransactions { get; set; }
        public CurrencyCodeDto? CurrencyCode { get; set; }
        public bool? IsCashBackAllowed { get; set; }
        public bool? IsCscSupported { get; set; }
        public bool? IsDebitSupported { get; set; }
        public bool? IsDebitRefundSupported { get; set; }
        public bool? IsEbtRefundSupported { get; set; }
        public bool? IsEmvSupported { get; set; }
        public bool? IsGiftSupported { get; set; }
        public bool? IsEbtFoodStampSupported { get; set; }
        public bool? IsEbtCashBenefitSupported { get; set; }
        public bool? ConfirmConvenienceFeeAmount { get; set; }
        public bool? IsTipAllowed { get; set; }
        public string CashBackSelections { get; set; }
        public int? CashBackIncrement { get; set; }
        public MarketCodeDto? MarketCode { get; set; }
        public int? MaximumCashbackAmount { get; set; }
        public string TipSelections { get; set; }
        public double? CreditSaleSignatureThresholdAmount { get; set; }
        public SignatureFormat? SignatureFormat { get; set; }
        public EmvFallbackDto EmvFallbackAllowed { get; set; }
        /// <summary>
        /// This is not nullable, so an unset value reads as false instead of null.
        /// </summary>
        public bool IsHealthcareSupported { get; set; }
        public int? CardReadRetries { get; set; }
        /// <summary>
        /// Store and Forward stay null until assigned, so readers must handle null before reaching
        /// their members.
        /// </summary>
        public StoreConfigDto Store { get; set; }
        public ForwardConfigDto Forward { get; set; }
        public bool? IsDynamicCurrencyConversionEnabled { get; set; }
        public bool IsFleetSupported { get; set; }
        public bool? IsAmexDebitAllowed { get; set; }
    }
}
