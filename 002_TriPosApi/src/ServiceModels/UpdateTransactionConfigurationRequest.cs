/*
 * Carries the body of a request that replaces the transaction settings. Every setting can be null,
 * so an omitted key can be told apart from false or zero. GetValidationErrors walks the required
 * settings and returns one message per missing or out-of-range value. For
 * ConfirmConvenienceFeeAmount, IsEmvSupported and EmvFallbackAllowed it writes a default into the
 * request instead of reporting an error. ValidateTipSelections and ValidateCashSelections check
 * rules that span two fields and throw on the first failure rather than returning messages.
 * Because of those writes, the defaults are in place only after GetValidationErrors has run.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Bound to PUT /v1/configuration/transaction. The IReturn marker names
    /// UpdateTransactionConfigurationResponse as the reply type for ServiceStack typed clients.
    /// IsRequired is declared per field on the DataMember attributes, but GetValidationErrors
    /// decides which fields actually produce errors; isEmvSupported, for one, is marked required
    /// yet only gets a default there.
    /// </summary>
    [TriPosRoute("/v1/configuration/transaction", "PUT", "transactionConfiguration", Summary = "Update transaction settings")]
    [DataContract(Name = "updateTransactionConfigurationRequest")]
    public class UpdateTransactionConfigurationRequest : ApiRequest, IValidatable, IReturn<UpdateTransactionConfigurationResponse>
    {
        /// <summary>
        /// A null here means the key was absent. GetValidationErrors reports it as an error, as it
        /// does for most of the bool? settings below.
        /// </summary>
        [DataMember(Name = "allowPartialApprovals", IsRequired = true)]
        [Description("If set to true, partial approvals are allowed.")]
        [ApiAllowableValues("AllowPartialApprovals", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? AllowPartialApprovals { get; set; }

        [DataMember(Name = "confirmOriginalAmount", IsRequired = true)]
        [Description("If set to true, the original transaction amount will be confirmed after card information is obtained.")]
        [ApiAllowableValues("ConfirmOriginalAmount", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? ConfirmOriginalAmount { get; set; }

        /// <summary>
        /// Left null when absent. GetValidationErrors detects that through the empty string a
        /// valueless nullable enum prints, not through a null comparison.
        /// </summary>
        [DataMember(Name = "creditAvsEntryCondition", IsRequired = true)]
        [Description("Set to true when AVS entry (billing postal code entry) should be prompted for credit transactions.")]
        [ApiAllowableValues("CreditAvsEntryCondition", typeof(CreditAvsEntryConditionTypes))]
        [Parameters(Max = "16", DefaultParam = "")]
        public CreditAvsEntryConditionTypes? CreditAvsEntryCondition { get; set; }

        [DataMember(Name = "checkForDuplicateTransactions", IsRequired = true)]
        [Description("If set to true, enables duplicate checking logic for the transaction at the host. This can be overridden on a per request basis.")]
        [ApiAllowableValues("CheckForDuplicateTransactions", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? CheckForDuplicateTransactions { get; set; }

        /// <summary>
        /// The property shares its name with its enum type. Inside this class a bare CurrencyCode
        /// resolves to the property, so CurrencyCode.ToString() reads the setting; MarketCode and
        /// SignatureFormat follow the same pattern.
        /// </summary>
        [DataMember(Name = "currencyCode", IsRequired = true)]
        [Description("The currency code that will be used for all transactions.")]
        [ApiAllowableValues("CurrencyCode", typeof(CurrencyCode))]
        [Parameters(Max = "4", DefaultParam = "Usd")]
        public CurrencyCode? CurrencyCode { get; set; }

        [DataMember(Name = "isCashBackAllowed", IsRequired = true)]
        [Description("Set to true to allow cashback.")]
        [ApiAllowableValues("IsCashBackAllowed", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsCashBackAllowed { get; set; }

        /// <summary>
        /// Not required and not checked by GetValidationErrors, so an omitted value is still null
        /// after validation.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Set to true to prompt for CVV during manual card entry.")]
        [ApiAllowableValues("IsCscSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsCscSupported { get; set; }

        [DataMember(Name = "isDebitSupported", IsRequired = true)]
        [Description("Set to true to allow debit only cards to be used. The credit functionality of check cards will still work if this is set to false.")]
        [ApiAllowableValues("IsDebitSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "true")]
        public bool? IsDebitSupported { get; set; }

        [DataMember(Name = "isDebitRefundSupported", IsRequired = false)]
        [Description("Set to true to allow refunds onto a debit card. Not all processors support this.")]
        [ApiAllowableValues("isDebitRefundSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsDebitRefundSupported { get; set; }

        [DataMember(Name = "isEbtRefundSupported", IsRequired = false)]
        [Description("Set to true to allow refunds onto a EBT foodstamp card. Not all processors support this.")]
        [ApiAllowableValues("isEbtRefundSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsEbtRefundSupported { get; set; }

        /// <summary>
        /// Marked required, yet GetValidationErrors never reports it: a null is replaced with
        /// false.
        /// </summary>
        [DataMember(Name = "isEmvSupported", IsRequired = true)]
        [Description("Set to true to enable your application to accept EMV transactions. Set to false to not allow EMV transactions.")]
        [ApiAllowableValues("isEmvSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsEmvSupported { get; set; }

        [DataMember(Name = "isGiftSupported", IsRequired = true)]
        [Description("Set to true to allow gift only cards to be used. The credit functionality of check cards will still work if this is set to false.")]
        [ApiAllowableValues("IsGiftSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsGiftSupported { get; set; }

        [DataMember(Name = "isEbtFoodStampSupported", IsRequired = true)]
        [Description("Set to true to allow Ebt Food stamp cards to be used. The credit functionality of check cards will still work if this is set to false.")]
        [ApiAllowableValues("isEbtFoodStampSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsEbtFoodStampSupported { get; set; }

        [DataMember(Name = "isEbtCashBenefitSupported", IsRequired = true)]
        [Description("Set to true to allow Ebt Cash benefit cards to be used. The credit functionality of check cards will still work if this is set to false.")]
        [ApiAllowableValues("isEbtCashBenefitSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsEbtCashBenefitSupported { get; set; }

        /// <summary>
        /// A null is replaced with true by GetValidationErrors rather than reported.
        /// </summary>
        [DataMember(Name = "confirmConvenienceFeeAmount", IsRequired = true)]
        [Description("Set to true to require the PIN pad to display a confirmation message to the cardholder for the convenienceFeeAmount.")]
        [ApiAllowableValues("confirmConvenienceFeeAmount", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "true")]
        public bool? ConfirmConvenienceFeeAmount { get; set; }

        /// <summary>
        /// When this is exactly true, ValidateTipSelections requires at least one of the percent or
        /// decimal tip arrays to be non-null.
        /// </summary>
        [DataMember(Name = "isTipAllowed", IsRequired = true)]
        [Description("Set to true to allow tips to be added.")]
        [ApiAllowableValues("IsTipAllowed", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsTipAllowed { get; set; }
        /// <summary>
        /// Cashback values that a user can select from when selecting cashback during a transaction.
        /// </summary>
        [DataMember(Name = "cashbackSelections", IsRequired = false)]
        [Description("Enter a list of whole numbers separated by commas, instead of using the automatically generated cashBackIncrement values for the cashback amounts to select from, e.g. 5, 20, 50, 100.")]
        [Parameters(Max = "64", DefaultParam = "")]
        public int[] CashBackSelections { get; set; }

        /// <summary>
        /// Allow the user to select a cashback amount not listed in the cashback selections.
        /// </summary>
        [DataMember(Name = "otherCashbackSelection")]
        [Description("Enter true if you would like \"Other\" option to show up on cashback selection screen.")]
        [ApiAllowableValues("OtherCashbackSelection", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? OtherCashBackSelection { get; set; }

        /// <summary>
        /// The increments (starting from dollar £ (Euro) ) that customers can select values to be automatically pre-populated in the cashback selection list.
        /// </summary>
        [DataMember(Name = "cashBackIncrement", IsRequired = false)]
        [Description("Increments you want customers to be able to get back. Common values include, 1, 5, 10 and 20.")]
        [ApiAllowableValues("CashBackIncrement", typeof(int))]
        [Parameters(Max = "10", DefaultParam = "")]
        public int? CashBackIncrement { get; set; }

        [DataMember(Name = "marketCode", IsRequired = true)]
        [Description("The market code specific to the type of transaction being submitted. This global value can be set, but it can be overridden on a per request basis.")]
        [ApiAllowableValues("MarketCode", typeof(MarketCode))]
        [Parameters(Max = "32", DefaultParam = "Retail")]
        public MarketCode? MarketCode { get; set; }

        [DataMember(Name = "maximumCashbackAmount", IsRequired = false)]
        [Description("The maximum cashback amount you want to allow cardholders to get back")]
        [ApiAllowableValues("MaximumCashbackAmount", typeof(int))]
        [Parameters(Max = "10", DefaultParam = "")]
        public int? MaximumCashbackAmount { get; set; }

        /// <summary>
        /// The percent based selections that will be used as tip values during a transaction. This only applies if
        /// tips are enabled and decimal tip values were not provided.
        /// </summary>
        [DataMember(Name = "percentTipSelections", IsRequired = false)]
        [Description("Enter decimal numbers to be used as percent values for tip amounts. This means { 10, 15.5, 20.0 } will become the following tip selections (10%, 15.5%, 20%). If percent values are provided for tip amounts then decimal tip amounts will be ignored.")]
        [Parameters(Max = "", DefaultParam = "")]
        public double[] PercentageTipSelections { get; set; }

        /// <summary>
        /// The decimal selections that will be used as tip values during a transaction. This only applies if tips are enabled.
        /// </summary>
        [DataMember(Name = "decimalTipSelections", IsRequired = false)]
        [Description("Enter decimal numbers for tip amounts. If percent values were provided for tip amounts then these values will be ignored.")]
        [Parameters(Max = "16", DefaultParam = "")]
        public double[] DecimalTipSelections { get; set; }

        /// <summary>
        /// Indicates whether the tip selection should be set to none or other.
        /// </summary>
        [DataMember(Name = "noneTipSelection", IsRequired = false)]
        [Description("Enter true to show \"None\" on the PIN pad during tip selection. If false is entered \"Other\" will be shown instead.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? NoneTipSelection { get; set; }

        /// <summary>
        /// The amount before the signature prompt on the PIN pad is displayed. This only applies to credit sale transactions.
        /// </summary>
        [DataMember(Name = "creditSaleSignatureThresholdAmount", IsRequired = true)]
        [Description("Leave as 0 or empty to always require a signature for credit sale, otherwise set to the amount that must be reached before asking for a signature, such as 25.00")]
        [ApiAllowableValues("CreditSaleSignatureThresholdAmount", typeof(double))]
        [Parameters(Max = "16", DefaultParam = "0")]
        public double? CreditSaleSignatureThresholdAmount { get; set; }
        /// <summary>
        /// The format which signature data should come back as.
        /// </summary>
        [DataMember(Name = "signatureFormat", IsRequired = true)]
        [Description("The format which signature data should come back as.")]
        [ApiAllowableValues("SignatureFormat", typeof(SignatureFormat))]
        [Parameters(Max = "32", DefaultParam = "")]
        public SignatureFormat? SignatureFormat { get; set; }
        /// <summary>
        /// Whether to allow EMV fallback after chip error or to allow it after all chip not ready reason.
        /// </summary>
        [DataMember(Name = "emvFallbackAllowed", IsRequired = true)]
        [Description("Allow Emv Fallback.")]
        [ApiAllowableValues("EmvFallbackAllowed", typeof(EmvFallback))]
        [Parameters(Max = "32", DefaultParam = "")]
        public EmvFallback? EmvFallbackAllowed { get; set; }

        /// <summary>
        /// If Healthcare transactions are supported. This only applies if fleet is not enabled for the transaction.
        /// </summary>
        [DataMember(Name = "isHealthcareSupported", IsRequired = false)]
        [Description("If set to true, Healthcare fields are allowed.")]
        [ApiAllowableValues("IsHealthcareSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsHealthcareSupported { get; set; }

        /// <summary>
        /// Number of retries in case of card read error.
        /// </summary>
        [DataMember(Name = "cardReadRetries", IsRequired = true)]
        [Description("Number of retries in case of bad card read. The\u00A0default\u00A0value\u00A0is\u00A01.")]
        [ApiAllowableValues("cardReadRetries", typeof(int))]
        [Parameters(Max = "10", DefaultParam = "1")]
        public int? CardReadRetries { get; set; }

        /// <summary>
        /// Store configuration
        /// </summary>
        [DataMember(Name = "store", IsRequired = true)]
        [Description("Store configuration to control the level of liability when using store and forward functions.")]
        [Parameters(Max = "", DefaultParam = "")]
        public TransactionStoreConfiguration Store { get; set; }

        /// <summary>
        /// Forward configuration
        /// </summary>
        [DataMember(Name = "forward", IsRequired = true)]
        [Description("Forward configuration to control the level of liability when using store and forward functions.")]
        public TransactionForwardConfiguration Forward { get; set; }

        /// <summary>
        /// If Dynamic Currency Conversion is enabled
        /// </summary>
        [DataMember(Name = "isDynamicCurrencyConversionEnabled", IsRequired = true)]
        [Description("Set to true to allow dynamic currency conversion during transaction.")]
        [ApiAllowableValues("IsDynamicCurrencyConversionEnabled", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsDynamicCurrencyConversionEnabled { get; set; }

        /// <summary>
        /// If fleet transactions are supported. This supersedes healthcare. This means if this is set to true healthcarce
        /// is no longer allowed and fleet supported transactions will be supplied.
        /// </summary>
        [DataMember(Name = "isFleetSupported", IsRequired = false)]
        [Description("If set to true, Fleet fields are allowed.")]
        [ApiAllowableValues("IsFleetSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsFleetSupported { get; set; }
        /// <summary>
        /// Allow Amex Debit.
        /// </summary>
        [DataMember(Name = "isAmexDebitAllowed", IsRequired = true)]
        [Description("Set to true to allow Amex Debit for a transaction.")]
        [ApiAllowableValues("IsAmexDebitAllowed", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsAmexDebitAllowed { get; set; }

        /// <summary>
        /// Validate the tip selections if tips are enabled.
        /// </summary>
        public void ValidateTipSelections()
        {
            // Only null arrays count as missing, so an empty PercentageTipSelections or
            // DecimalTipSelections passes. A null IsTipAllowed never throws, because null == true
            // is false. For example, IsTipAllowed true with PercentageTipSelections null and
            // DecimalTipSelections { 1.0 } passes. Note that PercentageTipSelections travels under
            // the JSON key percentTipSelections, not its property name.
            if (IsTipAllowed == true && PercentageTipSelections == null && DecimalTipSelections == null)
            {
                // Throws instead of collecting messages, so a caller learns of this rule
                // separately from the list GetValidationErrors returns.
                throw new Exception("Tip selection is enabled but no tip selections were provided.");
            }
        }


        /// <summary>
        /// Validate the cashback selections.
        /// </summary>
        public void ValidateCashSelections()
        {
            // IsEmptyOrNull on CashBackSelections is evaluated first. The throw needs
            // IsCashBackAllowed to be exactly true, so a null or false flag never throws, whatever
            // the selections hold.
            if (this.CashBackSelections.IsEmptyOrNull() && IsCashBackAllowed == true)
            {
                throw new Exception("Cashback is enabled but no cashback selections were provided.");
            }
        }

        /// <summary>
        /// Returns a list of messages for all of the required field that were not supplied in the request.
        /// </summary>
        /// <returns></returns>
        public IList<string> GetValidationErrors()
        {
            // Messages accumulate so that one call reports every problem at once. An empty
            // returned list means the request met all of these checks.
            var errors = new List<string>();
            // Any exception raised inside the checks is caught below and becomes one more entry.
            // The method therefore returns rather than throws, and entries already added are kept.
            try
            {
                // For a bool?, null != true and null != false are both true, while a real value
                // makes one side false, so this pattern is a null test. For example, false gives
                // (true && false) and no error; null gives (true && true) and an error.
                if ((this.AllowPartialApprovals != true) && (this.AllowPartialApprovals != false))
                {
                    errors.Add("allowPartialApprovals field is required and must be a boolean.");
                }
                if ((this.CheckForDuplicateTransactions != true) && (this.CheckForDuplicateTransactions != false))
                {
                    errors.Add("checkForDuplicateTransactions field is required and must be a boolean.");
                }
                if ((this.ConfirmOriginalAmount != true) && (this.ConfirmOriginalAmount != false))
                {
                    errors.Add("confirmOriginalAmount field is required and must be a boolean.");
                }
                // Nullable<T>.ToString() returns an empty string when there is no value, so
                // IsNullOrWhiteSpace flags a missing enum. Any set value prints non-empty text and
                // passes, including an integer with no name in the enum.
                if (string.IsNullOrWhiteSpace(this.CreditAvsEntryCondition.ToString()))
                {
                    errors.Add("creditAvsEntryCondition field is required. " + RequestValidation.GetValidEnumValuesMessage<CreditAvsEntryConditionTypes>());
                }
                // Only presence is checked here. 0 is accepted, and no range is enforced, so a
                // negative threshold also passes.
                if (this.CreditSaleSignatureThresholdAmount == null)
                {
                    errors.Add("creditSaleSignatureThresholdAmount field is required and must be a double.");
                }
                if (string.IsNullOrWhiteSpace(this.CurrencyCode.ToString()))
                {
                    errors.Add("currencyCode field is required. " + RequestValidation.GetValidEnumValuesMessage<CurrencyCode>());
                }
                if ((this.IsCashBackAllowed != true) && (this.IsCashBackAllowed != false))
                {
                    errors.Add("isCashbackAllowed field is required and must be a boolean.");
                }
                // Unlike its neighbours, a missing ConfirmConvenienceFeeAmount is not an error.
                // The method writes true into the request, so calling it changes the object as
                // well as checking it.
                if ((this.ConfirmConvenienceFeeAmount != true) && (this.ConfirmConvenienceFeeAmount != false))
                {
                    ConfirmConvenienceFeeAmount = true;
                }
                if ((this.IsDebitSupported != true) && (this.IsDebitSupported != false))
                {
                    errors.Add("isDebitSupported field is required and must be a boolean.");
                }
                // A missing IsEmvSupported is filled with false rather than reported, which
                // matches its DefaultParam.
                if ((this.IsEmvSupported != true) && (this.IsEmvSupported != false))
                {
                    IsEmvSupported = false;
                }
                if ((this.IsGiftSupported != true) && (this.IsGiftSupported != false))
                {
                    errors.Add("isGiftSupported field is required and must be a boolean.");
                }
                if ((this.IsEbtFoodStampSupported != true) && (this.IsEbtFoodStampSupported != false))
                {
                    errors.Add("IsEbtFoodStampSupported field is required and must be a boolean.");
                }
                if ((this.IsEbtCashBenefitSupported != true) && (this.IsEbtCashBenefitSupported != false))
                {
                    errors.Add("IsEbtCashBenefitSupported field is required and must be a boolean.");
                }
                if ((this.IsTipAllowed != true) && (this.IsTipAllowed != false))
                {
                    errors.Add("isTipAllowed field is required and must be a boolean.");
                }
                // MarketCode here is the property, not the enum type, so this reads the setting
                // the same way the CurrencyCode check does.
                if (string.IsNullOrWhiteSpace(MarketCode.ToString()))
                {
                    errors.Add("marketCode field is required. " + RequestValidation.GetValidEnumValuesMessage<MarketCode>());
                }
                // Only null is reported, and only when cashback is allowed. Zero and negative amounts pass this check.
                if (this.MaximumCashbackAmount == null && this.IsCashBackAllowed == true)
                {
                    errors.Add("maximumCashbackAmount field is required and must be an int.");
                }
                // SignatureFormat gets no default: a missing value always adds an error.
                if (string.IsNullOrWhiteSpace(this.SignatureFormat.ToString()))
                {
                    errors.Add("signatureFormat field is required. " + RequestValidation.GetValidEnumValuesMessage<SignatureFormat>());
                }
                // A missing EmvFallbackAllowed is defaulted to AllowAfterChipError. Like the two
                // bool defaults above, it never produces an error.
                if (string.IsNullOrWhiteSpace(this.EmvFallbackAllowed.ToString()))
                {
                    EmvFallbackAllowed = EmvFallback.AllowAfterChipError;
                }
                // A null Store adds nothing, and Forward is not inspected by this method.
                if (this.Store != null)
                {
                    // Only a present limit is range-checked. A null limit passes, 0 or -5 fails,
                    // and 1 passes.
                    if (this.Store.UnprocessedTotalAmountLimit.HasValue && this.Store.UnprocessedTotalAmountLimit <= 0)
                    {
                        errors.Add("unprocessedTotalAmountLimit must be greater than 0. Please use positive integer value.");
                    }
                }
                // Both null and values under 1 fail: 0 fails and 1 passes. HasValue is tested
                // first, although the lifted < comparison alone would yield false for null.
                if ((!this.CardReadRetries.HasValue) || (this.CardReadRetries < 1))
                {
                    errors.Add("cardReadRetries field is required and must be an positive integer value. Minimum value\u00A0is\u00A01.");
                }
                if ((this.IsAmexDebitAllowed != true) && (this.IsAmexDebitAllowed != false))
                {
                    errors.Add("isAmexDebitAllowed field is required and must be boolean.");
                }
            }
            catch (Exception exception)
            {
                // The message is collected rather than rethrown, so the caller still gets the list
                // built so far plus this entry.
                errors.Add(exception.Message);
            }

            return errors;
        }
    }
}
