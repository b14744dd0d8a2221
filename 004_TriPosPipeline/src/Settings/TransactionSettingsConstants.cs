/*
 * Names the elements of the transaction section in the triPos configuration XML. The plain names
 * are used when the section is rebuilt for writing. The descendant paths are used to read each
 * setting relative to the transaction element. One root path locates that element in the whole
 * document.
 */
namespace TriPos.Pipeline.Settings
{
    public class TransactionSettingsConstants
    {
        #region xml node element names

        /// <summary>
        /// Element names written as children of the new transaction element; readers look them up
        /// through the matching paths below.
        /// </summary>
        internal const string AllowPartialApprovalsNode = "allowPartialApprovals";
        internal const string CashbackAmountIncrementNode = "cashbackAmountIncrement";
        internal const string CashbackSelectionsNode = "cashbackSelections";
        internal const string CheckForDuplicateTransactionsNode = "checkForDuplicateTransactions";
        internal const string ConfirmOriginalAmountNode = "confirmOriginalAmount";
        internal const string CreditAvsEntryConditionNode = "creditAvsEntryCondition";
        internal const string CreditSaleSignatureThresholdAmountNode = "creditSaleSignatureThresholdAmount";
        internal const string CurrencyCodeNode = "currencyCode";
        internal const string EmvFallbackAllowedNode = "emvFallbackAllowed";
        internal const string IsCashbackAllowedNode = "isCashbackAllowed";
        internal const string IsCscSupportedNode = "isCscSupported";
        internal const string ConfirmConvenienceFeeAmountNode = "confirmConvenienceFeeAmount";
        internal const string IsDebitSupportedNode = "isDebitSupported";
        internal const string IsDebitRefundSupportedNode = "isDebitRefundSupported";
        internal const string IsEbtRefundSupportedNode = "isEbtRefundSupported";
        internal const string IsEmvSupportedNode = "isEmvSupported";
        internal const string IsGiftSupportedNode = "isGiftSupported";
        internal const string IsEbtFoodStampSupportedNode = "isEbtFoodStampSupported";
        internal const string IsEbtCashBenefitSupportedNode = "isEbtCashBenefitSupported";
        internal const string IsHealthcareSupportedNode = "isHealthcareSupported";
        internal const string IsTipAllowedNode = "isTipAllowed";
        internal const string MarketCodeNode = "marketCode";
        internal const string MaximumCashbackAmountNode = "maximumCashbackAmount";
        internal const string SignatureFormatNode = "signatureFormat";
        internal const string TipSelectionsNode = "tipSelections";
        /// <summary>
        /// The store and forward names are both child elements and lookup names; storeMode,
        /// unprocessedTotalAmountLimit and forwardMode have no path twins and are looked up by bare
        /// name beneath their parent.
        /// </summary>
        internal const string TransactionNode = "transaction";
        internal const string StoreNode = "store";
        internal const string StoreModeNode = "storeMode";
        internal const string UnprocessedTotalAmountLimitNode = "unprocessedTotalAmountLimit";
        internal const string ForwardNode = "forward";
        internal const string ForwardModeNode = "forwardMode";
        /// <summary>
        /// The XPath descendant axis matches the named element at any depth below the transaction
        /// element, so child order does not affect reading. If the name occurs more than once, the
        /// first match in document order is taken.
        /// </summary>
        internal const string AllowPartialApprovalsXmlPath = "descendant::allowPartialApprovals";
        internal const string CashbackAmountIncrementXmlPath = "descendant::cashbackAmountIncrement";
        internal const string CashbackSelectionsXmlPath = "descendant::cashbackSelections";
        internal const string CheckForDuplicateTransactionsXmlPath = "descendant::checkForDuplicateTransactions";
        internal const string ConfirmOriginalAmountXmlPath = "descendant::confirmOriginalAmount";
        internal const string CreditAvsEntryConditionXmlPath = "descendant::creditAvsEntryCondition";
        internal const string CreditSaleSignatureThresholdAmountXmlPath = "descendant::creditSaleSignatureThresholdAmount";
        internal const string CurrencyCodeXmlPath = "descendant::currencyCode";
        internal const string EmvFallbackAllowedXmlPath = "descendant::emvFallbackAllowed";
        internal const string IsCashbackAllowedXmlPath = "descendant::isCashbackAllowed";
        internal const string IsCscSupportedXmlPath = "descendant::isCscSupported";
        internal const string ConfirmConvenienceFeeAmountXmlPath = "descendant::confirmConvenienceFeeAmount";
        internal const string IsDebitSupportedXmlPath = "descendant::isDebitSupported";
        /// <summary>
        /// Both of these hold descendant paths despite lacking the XmlPath suffix; the reader
        /// passes them as paths.
        /// </summary>
        internal const string IsDebitRefundSupported = "descendant::isDebitRefundSupported";
        internal const string IsEbtRefundSupported = "descendant::isEbtRefundSupported";
        internal const string IsEmvSupportedXmlPath = "descendant::isEmvSupported";
        internal const string IsGiftSupportedXmlPath = "descendant::isGiftSupported";
        internal const string IsEbtFoodStampSupportedXmlPath = "descendant::isEbtFoodStampSupported";
        internal const string IsEbtCashBenefitSupportedXmlPath = "descendant::isEbtCashBenefitSupported";
        internal const string IsHealthcareSupportedXmlPath = "descendant::isHealthcareSupported";
        internal const string IsTipAllowedXmlPath = "descendant::isTipAllowed";
        internal const string MarketCodeXmlPath = "descendant::marketCode";
        internal const string MaximumCashbackAmountXmlPath = "descendant::maximumCashbackAmount";
        internal const string SignatureFormatXmlPath = "descendant::signatureFormat";
        internal const string TipSelectionsXmlPath = "descendant::tipSelections";
        internal const string StoreXmlPath = "descendant::store";
        internal const string ForwardXmlPath = "descendant::forward";
        /// <summary>
        /// Matches the first transaction element anywhere in the document, not only directly under
        /// the root.
        /// </summary>
        internal const string TransactionRootXmlPath = "//transaction";
        internal const string IsFleetSupportedNode = "isFleetSupported";
        internal const string IsFleetSupportedXmlPath = "descendant::isFleetSupported";
        /// <summary>
        /// This single constant serves both as the written element name and as the lookup string,
        /// so it is a bare name rather than a descendant path.
        /// </summary>
        internal const string CardReadRetries = "cardReadRetries";
        internal const string IsDynamicCurrencyConversionEnabledNode = "isDynamicCurrencyConversionEnabled";
        internal const string IsDynamicCurrencyConversionEnabledXmlPath = "descendant::isDynamicCurrencyConversionEnabled";
        internal const string IsAmexDebitAllowedNode = "isAmexDebitAllowed";
        /// <summary>
        /// Paired with the node name above; the reader uses this path and the writer uses that
        /// name.
        /// </summary>
        internal const string IsAmexDebitAllowedNodeXmlPath = "descendant::isAmexDebitAllowed";

        #endregion xml node element names
    }
}
