/*
 * Reads the transaction section of the triPos configuration XML file into a TransactionSetting,
 * and writes one back by replacing that section wholesale. Reading locates the transaction
 * element, then converts each child's text with Convert, the enum parser or a custom reader for
 * the nested store and forward elements. Writing loads the file again and builds a fresh
 * transaction element in that same document. It swaps that element in for the old one and saves,
 * and the save is wrapped by change notifications on the injected config factory. Read failures
 * surface as exceptions or null, while write failures are logged and reported as false.
 */
using System;
using System.Globalization;
using System.Xml;
using ServiceStack;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using Extensions = TriPos.Shared.Extensions.Extensions;

namespace TriPos.Pipeline.Settings
{
    public class TransactionSettingsManager : ISettingsManager<TransactionSetting>
    {
        /// <summary>
        /// Used only by Update, to signal before and after the configuration file is rewritten.
        /// </summary>
        private readonly IDistributedConfigFactory configFactory;

        public TransactionSettingsManager(IDistributedConfigFactory configFactory)
        {
            this.configFactory = configFactory;
        }

        public TransactionSetting GetSetting(string triPosConfigLocation)
        {
            var xml = new XmlDocument();
            try
            {
                // The argument is a path or URI for XmlDocument.Load; a missing file or malformed
                // XML lands in the catch.
                xml.Load(triPosConfigLocation);
            }
            catch (Exception)
            {
                // Load failures become a plain Exception whose message names the location.
                throw new Exception($"Could not load triPos config from {triPosConfigLocation}");
            }
            
            var transactionNode = xml.SelectSingleNode(TransactionSettingsConstants.TransactionRootXmlPath);

            // With no transaction element the method returns null rather than defaults.
            if (transactionNode != null)
            {
                // Convert.ToBoolean accepts "true" or "false" in any case but throws
                // FormatException for text such as "1". Convert.ToInt16 throws OverflowException
                // above 32767. The threshold is parsed with the invariant culture, so "12.50"
                // reads as 12.5 on any machine. If a lookup yields null, the Convert calls give
                // false or 0. None of these errors are caught here.
                var newTransactionSetting = new TransactionSetting
                {
                    AllowPartialApprovals = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.AllowPartialApprovalsXmlPath)),
                    CashBackIncrement = Convert.ToInt32(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.CashbackAmountIncrementXmlPath)),                    
                    CashBackSelections = transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.CashbackSelectionsXmlPath),
                    CheckForDuplicateTransactions = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.CheckForDuplicateTransactionsXmlPath)),
                    ConfirmOriginalAmount = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.ConfirmOriginalAmountXmlPath)),
                    CreditAvsEntryCondition =  transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.CreditAvsEntryConditionXmlPath).ParseToEnum<AvsEntryRequiredType>(),
                    CreditSaleSignatureThresholdAmount = Convert.ToDouble(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.CreditSaleSignatureThresholdAmountXmlPath), CultureInfo.InvariantCulture),
                    CurrencyCode =  transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.CurrencyCodeXmlPath).ParseToEnum<CurrencyCodeDto>(),
                    EmvFallbackAllowed =  transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.EmvFallbackAllowedXmlPath).ParseToEnum<EmvFallbackDto>(),
                    IsCashBackAllowed = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsCashbackAllowedXmlPath)),
                    IsCscSupported = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsCscSupportedXmlPath)),
                    ConfirmConvenienceFeeAmount = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.ConfirmConvenienceFeeAmountXmlPath)),
                    IsDebitSupported = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsDebitSupportedXmlPath)),
                    IsDebitRefundSupported = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsDebitRefundSupported)),
                    IsEbtRefundSupported = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsEbtRefundSupported)),
                    IsEmvSupported = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsEmvSupportedXmlPath)),
                    IsGiftSupported = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsGiftSupportedXmlPath)),
                    IsEbtFoodStampSupported = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsEbtFoodStampSupportedXmlPath)),
                    IsEbtCashBenefitSupported = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsEbtCashBenefitSupportedXmlPath)),
                    IsHealthcareSupported = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsHealthcareSupportedXmlPath)),
                    IsTipAllowed = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsTipAllowedXmlPath)),
                    MarketCode =  transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.MarketCodeXmlPath).ParseToEnum<MarketCodeDto>(),
                    MaximumCashbackAmount = Convert.ToInt16(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.MaximumCashbackAmountXmlPath)),
                    SignatureFormat = transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.SignatureFormatXmlPath).ParseToEnum<SignatureFormat>(),
                    TipSelections = transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.TipSelectionsXmlPath),
                    IsFleetSupported = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsFleetSupportedXmlPath)),
                    Store = GetStoreConfigFromNode(transactionNode),
                    Forward = GetForwardConfigFromNode(transactionNode),
                    CardReadRetries = Convert.ToInt32(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.CardReadRetries)),
                    IsDynamicCurrencyConversionEnabled = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsDynamicCurrencyConversionEnabledXmlPath)),
                    IsAmexDebitAllowed = Convert.ToBoolean(transactionNode.GetSingleNodeXmlValue(TransactionSettingsConstants.IsAmexDebitAllowedNodeXmlPath))
                };
                

                return newTransactionSetting;
            }

            // Reached only when no transaction element exists in the file.
            return null;
        }

        /// <summary>
        /// Returns true only when the file has been rewritten. Any exception from the checks, load,
        /// rebuild, replace or save is caught, logged and reported as false.
        /// </summary>
        public bool Update(TransactionSetting transactionSetting, string triPosConfigLocation)
        {
            try
            {
                // Store and forward must both be present; a null value throws into the catch
                // below, so nothing is written.
                ServiceStack.AssertExtensions.ThrowIfNull(transactionSetting.Store, $"{TransactionSettingsConstants.StoreNode} node");
                ServiceStack.AssertExtensions.ThrowIfNull(transactionSetting.Forward, $"{TransactionSettingsConstants.ForwardNode} node");

                var xml = new XmlDocument();
                // The file is reloaded rather than reusing anything from GetSetting, so the other
                // sections are kept as they currently are on disk.
                xml.Load(triPosConfigLocation);

                // The new element must be created by this same document, otherwise ReplaceChild
                // would reject it.
                var newTransactionNode = ConstructNode(xml, transactionSetting);

                var existingTransactionNode = xml.SelectSingleNode(TransactionSettingsConstants.TransactionRootXmlPath);

                // ReplaceChild throws when the element found is not a direct child of the root,
                // including when none was found. The catch then returns false and the file is left
                // untouched.
                xml.DocumentElement.ReplaceChild(newTransactionNode, existingTransactionNode);

                // Notifications bracket the write: one before the file changes and one after it is
                // saved. If Save throws, only the first is sent.
                configFactory.NotifyOfChanging();
                xml.Save(triPosConfigLocation);
                configFactory.NotifyOfChange();

                return true;
            }
            catch (Exception ex)
            {
                // Logged at trace level and swallowed, so callers learn of a failure only through
                // the false result.
                Log.Trace("An error occurred while trying to update the transaction settings in the config file: [" + triPosConfigLocation + "].", ex);
                return false;
            }            
        }

        /// <summary>
        /// Builds a new transaction element with one child per setting. Values come from ToString;
        /// the double threshold is written in the invariant culture.
        /// </summary>
        private static XmlNode ConstructNode(XmlDocument triPosConfig, TransactionSetting transactionSetting)
        {
            var transactionNode = triPosConfig.CreateElement(TransactionSettingsConstants.TransactionNode);

            // Boolean values are written as "True" or "False"; Convert.ToBoolean reads either
            // case, so they round-trip.
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.AllowPartialApprovalsNode, transactionSetting.AllowPartialApprovals.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.ConfirmOriginalAmountNode, transactionSetting.ConfirmOriginalAmount.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.CreditAvsEntryConditionNode, transactionSetting.CreditAvsEntryCondition.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.CheckForDuplicateTransactionsNode, transactionSetting.CheckForDuplicateTransactions.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.CurrencyCodeNode, transactionSetting.CurrencyCode.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsCashbackAllowedNode, transactionSetting.IsCashBackAllowed.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsCscSupportedNode, transactionSetting.IsCscSupported.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsDebitSupportedNode, transactionSetting.IsDebitSupported.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsDebitRefundSupportedNode, transactionSetting.IsDebitRefundSupported.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsEbtRefundSupportedNode, transactionSetting.IsEbtRefundSupported.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsEmvSupportedNode, transactionSetting.IsEmvSupported.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsGiftSupportedNode, transactionSetting.IsGiftSupported.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsEbtFoodStampSupportedNode, transactionSetting.IsEbtFoodStampSupported.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsEbtCashBenefitSupportedNode, transactionSetting.IsEbtCashBenefitSupported.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.ConfirmConvenienceFeeAmountNode, transactionSetting.ConfirmConvenienceFeeAmount.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsTipAllowedNode, transactionSetting.IsTipAllowed.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsHealthcareSupportedNode, transactionSetting.IsHealthcareSupported.ToString());
            // The two selection strings are written as stored, without conversion.
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.CashbackSelectionsNode, transactionSetting.CashBackSelections);
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.CashbackAmountIncrementNode, transactionSetting.CashBackIncrement.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.MarketCodeNode, transactionSetting.MarketCode.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.MaximumCashbackAmountNode, transactionSetting.MaximumCashbackAmount.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.TipSelectionsNode, transactionSetting.TipSelections);
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsFleetSupportedNode, transactionSetting.IsFleetSupported.ToString());
            // Writing with the invariant culture keeps the decimal point, so 12.5 is stored as
            // "12.5" and parses back through GetSetting's invariant read.
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.CreditSaleSignatureThresholdAmountNode, transactionSetting.CreditSaleSignatureThresholdAmount?.ToString(CultureInfo.InvariantCulture));
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.SignatureFormatNode, transactionSetting.SignatureFormat.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.EmvFallbackAllowedNode, transactionSetting.EmvFallbackAllowed.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.CardReadRetries, transactionSetting.CardReadRetries.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsDynamicCurrencyConversionEnabledNode, transactionSetting.IsDynamicCurrencyConversionEnabled.ToString());
            transactionNode.AddNode(triPosConfig, TransactionSettingsConstants.IsAmexDebitAllowedNode, transactionSetting.IsAmexDebitAllowed.ToString());

            // When called from Update, Store and Forward are already known to be non-null.
            if (transactionSetting.Store != null)
            {
                var storeNode = triPosConfig.CreateElement(TransactionSettingsConstants.StoreNode);
                // Enum.GetName writes the member name of the store mode, or null when the value is
                // not a defined member.
                storeNode.AddNode(triPosConfig, TransactionSettingsConstants.StoreModeNode, Enum.GetName(typeof(StoreForwardModeDto), transactionSetting.Store.StoreMode));
                // Written with the current culture, while the reader parses it with
                // decimal.TryParse in the current culture as well.
                storeNode.AddNode(triPosConfig, TransactionSettingsConstants.UnprocessedTotalAmountLimitNode, transactionSetting.Store.UnprocessedTotalAmountLimit.ToString());
                transactionNode.AppendChild(storeNode);
            }

            if (transactionSetting.Forward != null)
            {
                var forwardNode = triPosConfig.CreateElement(TransactionSettingsConstants.ForwardNode);

                // The forward element gets a single child, the mode name, produced the same way as
                // the store mode.
                forwardNode.AddNode(triPosConfig, TransactionSettingsConstants.ForwardModeNode, Enum.GetName(typeof(StoreForwardModeDto), transactionSetting.Forward.ForwardMode));
                transactionNode.AppendChild(forwardNode);
            }

            // The element is returned detached; Update attaches it in place of the old section.
            return transactionNode;
        }

        private static StoreConfigDto GetStoreConfigFromNode(XmlNode transactionNode)
        {
            // A missing store element gives a null Store, which Update would later reject.
            var storeNode = transactionNode.SelectSingleNode(TransactionSettingsConstants.StoreXmlPath);

            if (storeNode != null)
            {
                // Default limit used when the element is missing or its text does not parse. For
                // example, "250.50" yields 250.50, while "abc" or an absent value yields 100.00.
                var unprocessedTotalAmountLimit = 100.00M;
                decimal parsedLimit;
                // TryParse uses the current culture, so the separator it accepts depends on the
                // machine.
                if (decimal.TryParse(storeNode.GetSingleNodeXmlValue(TransactionSettingsConstants.UnprocessedTotalAmountLimitNode),
                                     out parsedLimit))
                {
                    unprocessedTotalAmountLimit = parsedLimit;
                }
                // The mode is kept as raw text in the backing property; no parsing happens here.
                return new StoreConfigDto
                       {
                           StoreModeBacking = storeNode.GetSingleNodeXmlValue(TransactionSettingsConstants.StoreModeNode),
                           UnprocessedTotalAmountLimit = unprocessedTotalAmountLimit
                       };
            }

            return null;
        }

        private static ForwardConfigDto GetForwardConfigFromNode(XmlNode transactionNode)
        {
            // A missing forward element gives a null Forward, and Update would reject that value.
            var forwardNode = transactionNode.SelectSingleNode(TransactionSettingsConstants.ForwardXmlPath);

            if (forwardNode != null)
            {
                // Only the raw mode text is captured; nothing else is read from the forward
                // element.
                return new ForwardConfigDto
                       {
                           ForwardModeBacking = forwardNode.GetSingleNodeXmlValue(TransactionSettingsConstants.ForwardModeNode)
                       };
            }

            return null;
        }
    }
}
