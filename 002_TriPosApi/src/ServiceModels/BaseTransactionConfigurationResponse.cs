/*
 * Describes the transaction configuration as a response body made of settings, most of them
 * nullable. Each setting has a wire name, a description and, in most cases, a length hint from the
 * documentation attributes. The class holds no logic and sets no type name or links of its own.
 * Its constructor only passes the web request to ApiResponse, and every property stays at its
 * default until the code building the response assigns it.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "baseTransactionConfigurationResponse")]
    public class BaseTransactionConfigurationResponse : ApiResponse
    {
        /// <summary>
        /// This only forwards webRequest to ApiResponse and, unlike ApiVersionsResponse, sets no
        /// Type value here.
        /// </summary>
        public BaseTransactionConfigurationResponse(ServiceStack.Web.IRequest webRequest)
            : base(webRequest)
        {
        }

        /// <summary>
        /// Nullable booleans such as this one let the response tell an unset setting (null) from an
        /// explicit false.
        /// </summary>
        [DataMember(Name = "allowPartialApprovals")]
        [Description("If set to true, partial approvals are allowed.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? AllowPartialApprovals { get; set; }

        [DataMember(Name = "confirmOriginalAmount")]
        [Description("If set to true, the PIN Pad will prompt the cardholder to confirm the original amount.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? ConfirmOriginalAmount { get; set; }

        /// <summary>
        /// The value travels as an enum, and ApiAllowableValues lists the
        /// CreditAvsEntryConditionTypes names as the permitted values.
        /// </summary>
        [DataMember(Name = "creditAvsEntryCondition")]
        [ApiAllowableValues("CreditAvsEntryCondition", typeof(CreditAvsEntryConditionTypes))]
        [Description("Set to true when AVS entry (billing postal code entry) should be prompted for credit transactions.")]
        [Parameters(Max = "16", DefaultParam = "")]
        public CreditAvsEntryConditionTypes? CreditAvsEntryCondition { get; set; }

        [DataMember(Name = "checkForDuplicateTransactions")]
        [Description("If set to true, enables duplicate checking logic for the transaction at the host. This can be overridden on a per request basis.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? CheckForDuplicateTransactions { get; set; }

        /// <summary>
        /// This enum is nullable, so an unassigned currency stays null instead of taking the enum's
        /// first value.
        /// </summary>
        [DataMember(Name = "currencyCode")]
        [ApiAllowableValues("CurrencyCode", typeof(CurrencyCode))]
        [Description("The currency code that will be used for all transactions.")]
        [Parameters(Max = "4", DefaultParam = "")]
        public CurrencyCode? CurrencyCode { get; set; }

        [DataMember(Name = "isCashBackAllowed")]
        [Description("Set to true to allow cashback.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsCashBackAllowed { get; set; }

        [DataMember(Name = "isCscSupported")]
        [Description("If set to true triPOS will prompt for CVV during manual card entry.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsCscSupported { get; set; }

        [DataMember(Name = "isDebitSupported")]
        [Description("Set to true to allow debit only cards to be used. The credit functionality of check cards will still work if this is set to false.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsDebitSupported { get; set; }

        [DataMember(Name = "isDebitRefundSupported")]
        [Description("Set to true to allow refunds onto a debit card. Not all processors support this.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsDebitRefundSupported { get; set; }

        [DataMember(Name = "isEbtRefundSupported")]
        [Description("Set to true to allow refunds onto a EBT card. Not all processors support this.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsEbtRefundSupported { get; set; }

        /// <summary>
        /// Like the other nullable flags, this stays null until assigned, even though the contract
        /// marks it as required.
        /// </summary>
        [DataMember(Name = "isEmvSupported", IsRequired = true)]
        [ApiAllowableValues("isEmvSupported", typeof(bool))]
        [Description("Set to true to enable your application to accept EMV transactions. Set to false to not allow EMV transactions.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsEmvSupported { get; set; }

        [DataMember(Name = "isGiftSupported")]
        [Description("Set to true to allow gift only cards to be used.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsGiftSupported { get; set; }

        [DataMember(Name = "isEbtFoodStampSupported")]
        [Description("Set to true to allow Ebt Food stamp cards to be used.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsEbtFoodStampSupported { get; set; }

        [DataMember(Name = "isEbtCashBenefitSupported")]
        [Description("Set to true to allow Ebt Cash benefit cards to be used.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsEbtCashBenefitSupported { get; set; }

        [DataMember(Name = "confirmConvenienceFeeAmount")]
        [Description("Set to true to require the PIN pad to display a confirmation message to the cardholder for the convenienceFeeAmount.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? ConfirmConvenienceFeeAmount { get; set; }

        [DataMember(Name = "isTipAllowed")]
        [Description("Set to true to allow tips to be added.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsTipAllowed { get; set; }

        /// <summary>
        /// This is free-form text, for example "20,40,60"; the class stores the string as given and
        /// does not split or check it.
        /// </summary>
        [DataMember(Name = "cashBackSelections")]
        [Description("Enter whole numbers separated by commas for the cashback amounts to select from.")]
        [Parameters(Max = "64", DefaultParam = "")]
        public string CashBackSelections { get; set; }

        /// <summary>
        /// The increment is a string rather than a number, for example "5", and nothing here parses
        /// it.
        /// </summary>
        [DataMember(Name = "cashBackIncrement")]
        [Description("Increments you want customers to be able to get back. Common values include, 1, 5, 10 and 20.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string CashBackIncrement { get; set; }

        [DataMember(Name = "marketCode")]
        [ApiAllowableValues("MarketCode", typeof(MarketCode))]
        [Description("The market code specific to the type of transaction being submitted. Can be overridden on a per request basis.")]
        [Parameters(Max = "32", DefaultParam = "")]
        public MarketCode? MarketCode { get; set; }

        /// <summary>
        /// The type is int, so this amount cannot hold fractional values, unlike the double used
        /// for the signature threshold.
        /// </summary>
        [DataMember(Name = "maximumCashbackAmount")]
        [Description("The maximum cashback amount you want to allow cardholders to get back")]
        [Parameters(Max = "10", DefaultParam = "")]
        public int? MaximumCashbackAmount { get; set; }

        /// <summary>
        /// This is raw text such as "10%,15%,20%,none"; per the description, one percentage makes
        /// every entry a percentage, and "none" adds a None choice.
        /// </summary>
        [DataMember(Name = "tipSelections")]
        [Description("Enter decimal numbers for tip amounts. Add percent sign after the number to display a percent option rather than a dollar amount (i.e. 10%, 15%, 20%). If any value is a percentage, it is assumed that all values are percentages. Add 'none' to show \"None\" on the pin pad, otherwise \"Other\" will always be shown on the pin pad.")]
        [Parameters(Max = "64", DefaultParam = "")]
        public string TipSelections { get; set; }

        /// <summary>
        /// Per the description, 0 or null means a signature is always required; with 25.00, a 20.00
        /// credit sale stays under the threshold.
        /// </summary>
        [DataMember(Name = "creditSaleSignatureThresholdAmount")]
        [Description("Leave as 0 or empty to always require a signature for credit sale, otherwise set to the amount that must be reached before asking for a signature, such as 25.00")]
        [Parameters(Max = "16", DefaultParam = "")]
        public double? CreditSaleSignatureThresholdAmount { get; set; }

        /// <summary>
        /// Unlike its neighbours, this property has no Parameters attribute, so it carries no
        /// length hint or default.
        /// </summary>
        [DataMember(Name = "signatureFormat")]
        [ApiAllowableValues("SignatureFormat", typeof(SignatureFormat))]
        [Description("The format which signature data should come back as.")]
        public SignatureFormat? SignatureFormat { get; set; }

        /// <summary>
        /// This enum is not nullable, so it always carries a value and reads as the EmvFallback
        /// zero value when nothing sets it.
        /// </summary>
        [DataMember(Name = "emvFallbackAllowed")]
        [ApiAllowableValues("EmvFallbackAllowed", typeof(EmvFallback))]
        [Description("Allow Emv Fallback.")]
        [Parameters(Max = "32", DefaultParam = "")]
        public EmvFallback EmvFallbackAllowed { get; set; }

        /// <summary>
        /// This is a plain bool, so an unset value reads false instead of null, unlike most flags
        /// in this class.
        /// </summary>
        [DataMember(Name = "isHealthcareSupported", IsRequired = false)]
        [ApiAllowableValues("IsHealthcareSupported", typeof(bool))]
        [Description("If set to true, Healthcare fields are allowed.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool IsHealthcareSupported { get; set; }

        /// <summary>
        /// Store and Forward are nested objects that stay null until assigned, because the
        /// constructor creates neither.
        /// </summary>
        [DataMember(Name = "store", IsRequired = true)]
        [Description("Store configuration to control the level of liability when using store and forward functions.")]
        [Parameters(Max = "", DefaultParam = "")]
        public TransactionStoreConfiguration Store { get; set; }

        [DataMember(Name = "forward", IsRequired = true)]
        [Description("Forward configuration to control the level of liability when using store and forward functions.")]
        [Parameters(Max = "", DefaultParam = "")]
        public TransactionForwardConfiguration Forward { get; set; }

        /// <summary>
        /// The default of 1 appears only in the attributes; nothing assigns it, so an unset value
        /// stays null.
        /// </summary>
        [DataMember(Name = "cardReadRetries", IsRequired = true)]
        [ApiAllowableValues("cardReadRetries", typeof(int))]
        [Description("Number of retries in case of bad card read. The\u00A0default\u00A0value\u00A0is\u00A01.")]
        [Parameters(Max = "10", DefaultParam = "1")]
        public int? CardReadRetries { get; set; }

        [DataMember(Name = "isDynamicCurrencyConversionEnabled")]
        [Description("Set to true to allow dynamic currency conversion during transaction.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsDynamicCurrencyConversionEnabled { get; set; }

        /// <summary>
        /// Like IsHealthcareSupported, this is a plain bool that defaults to false rather than
        /// null.
        /// </summary>
        [DataMember(Name = "isFleetSupported", IsRequired = false)]
        [ApiAllowableValues("IsFleetSupported", typeof(bool))]
        [Description("If set to true, Fleet fields are allowed.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool IsFleetSupported { get; set; }

        /// <summary>
        /// This is nullable, so leaving it unset is reported as null instead of as a refusal.
        /// </summary>
        [DataMember(Name = "isAmexDebitAllowed")]
        [Description("This value determines if triPOS will allow Amex Debit in sale and auth requests for integrators.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? IsAmexDebitAllowed { get; set; }
    }
}
