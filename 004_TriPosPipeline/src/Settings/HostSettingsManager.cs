/*
 * Reads and updates the host element at /tripos/host of an XML config file. GetSetting loads the
 * file and maps that element's children into a HostSetting through ConvertHostNodeToHostSetting,
 * returning null on any exception. The path-based Update loads the file, hands the document to the
 * in-memory Update overload, then saves it between the factory's changing and changed
 * notifications. That overload checks the document and host element, and ConstructNode edits the
 * driver, retry limit and possibly processor children in place.
 */
using System;
using System.Xml;
using ServiceStack;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Settings
{
    public class HostSettingsManager : ISettingsManager<HostSetting>
    {
        private const string AcceptorIdXmlPath = "descendant::acceptorId";
        private const string AccountIdXmlPath = "descendant::accountId";
        private const string AccountTokenXmlPath = "descendant::accountToken";
        private const string AutoReversalRetryLimitNode = "autoReversalRetryLimit";
        private const string AutoReversalRetryLimitPath = "descendant::autoReversalRetryLimit";
        private const string DriverNode = "driver";
        private const string ProcessorNode = "processor";
        private const string DriverXmlPath = "descendant::driver";
        private const string ProcessorXmlPath = "descendant::processor";
        /// <summary>
        /// Absolute path: only a host element that is a direct child of a root element named tripos
        /// is found.
        /// </summary>
        private const string HostNodeXPath = "/tripos/host";

        /// <summary>
        /// Notified only by the path-based Update, around the save.
        /// </summary>
        private readonly IDistributedConfigFactory configFactory;

        #region Constructors

        public HostSettingsManager(IDistributedConfigFactory configFactory)
        {
            this.configFactory = configFactory;
        }

        #endregion Constructors

        /// <summary>
        /// Gets the <see cref="HostSetting"/> from the config file.  If the whole HostSetting node is incorrect or doesn't exist, then a null object will be returned.  If
        /// a subnode / collection is incorrect or does not exist, it will be omitted from the serialization process and will instead use default values when deserializing.
        /// </summary>
        /// <param name="triPosConfigLocation">Full path to where the triPOS.config file is located on disk.</param>
        /// <returns>A constructed setting that we read from the config file.  If the triposconfigLocation is incorrect / incomplete, this will return null.</returns>
        public HostSetting GetSetting(string triPosConfigLocation)
        {
            Log.Trace("Getting host settings from triPOS.config");

            HostSetting setting;
            var tripPosConfig = new XmlDocument();

            try
            {
                // Load failures end in the catch, which logs at error level and yields null.
                tripPosConfig.Load(triPosConfigLocation);
                var hostNode = tripPosConfig.SelectSingleNode(HostNodeXPath);

                setting = ConvertHostNodeToHostSetting(hostNode);
            }
            catch (Exception ex)
            {
                Log.Error("GetSetting Failure", ex);
                setting = null;
            }

            return setting;
        }

        public bool Update(HostSetting request, string triPosConfigLocation)
        {
            try
            {
                Log.Trace("Updating host settings in triPOS.config");

                var triPosConfig = new XmlDocument();
                triPosConfig.Load(triPosConfigLocation);

                // Any exception from the in-memory overload, including its TriPosException for a
                // missing host element, is caught below and becomes false, so nothing is saved.
                Update(request, triPosConfig);

                // The change notification is sent only after Save returns; a failed save skips it.
                configFactory.NotifyOfChanging();
                triPosConfig.Save(triPosConfigLocation);
                configFactory.NotifyOfChange();
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("Error updating host node of config", ex);
                return false;
            }
        }

        /// <summary>
        /// Modifies the given document only; it neither saves nor notifies, so callers that hold a
        /// loaded document must persist it themselves.
        /// </summary>
        public void Update(HostSetting request, XmlDocument triPosConfig)
        {
            request.ThrowIfArgIsNull(nameof(request));
            triPosConfig.ThrowIfArgIsNull(nameof(triPosConfig));

            Log.Trace("Updating host settings in triPOS.config");

            var oldHostNode = triPosConfig.SelectSingleNode(HostNodeXPath);

            // A document with no root element or without /tripos/host is rejected before any
            // edits.
            if (triPosConfig.DocumentElement == null || oldHostNode == null)
            {
                throw new TriPosException("We were unable to deserialize the host xml from triPOS config. Please verify that this xml is properly formatted");
            }

            var newHostNode = ConstructNode(triPosConfig, oldHostNode, request);
            triPosConfig.DocumentElement.ReplaceChild(newHostNode, oldHostNode);
        }

        /// <summary>
        /// Driver is parsed into HostDrivers via ToEnumOrNull and the retry limit via ToInt; the
        /// other fields keep the raw text.
        /// </summary>
        protected HostSetting ConvertHostNodeToHostSetting(XmlNode hostNode)
        {
            hostNode.ThrowIfArgIsNull(nameof(hostNode));

            return new HostSetting
            {
                AcceptorId = hostNode.GetSingleNodeXmlValue(AcceptorIdXmlPath),
                AccountId = hostNode.GetSingleNodeXmlValue(AccountIdXmlPath),
                AccountToken = hostNode.GetSingleNodeXmlValue(AccountTokenXmlPath),
                Driver = hostNode.GetSingleNodeXmlValue(DriverXmlPath).ToEnumOrNull<HostDrivers>(true),
                AutoReversalRetryLimit =  hostNode.GetSingleNodeXmlValue(AutoReversalRetryLimitPath).ToInt(),
                Processor = hostNode.GetSingleNodeXmlValue(ProcessorXmlPath),
            };
        }

        /// <summary>
        /// Edits oldHostNode's children in place and returns that same node, so the caller's
        /// ReplaceChild receives the already-updated element. Only driver, autoReversalRetryLimit
        /// and processor are written; the acceptor, account and token values in the request are not
        /// saved.
        /// </summary>
        protected XmlNode ConstructNode(XmlDocument triPosConfig, XmlNode oldHostNode, HostSetting newHostSettings)
        {
            // Bare names select direct children of the host element; each ReplaceChild below needs
            // its old child to exist there.
            var oldDriverNode = oldHostNode.SelectSingleNode(DriverNode);

            var newDriverNode = triPosConfig.CreateElement(DriverNode);
            newDriverNode.InnerText = newHostSettings.Driver.ToString();

            var oldAutoReversalRetryLimitNode = oldHostNode.SelectSingleNode(AutoReversalRetryLimitNode);
            var newAutoReversalRetryLimitNode = triPosConfig.CreateElement(AutoReversalRetryLimitNode);
            newAutoReversalRetryLimitNode.InnerText = newHostSettings.AutoReversalRetryLimit.ToString();

            // The processor element is left untouched when the requested processor's text equals
            // ProcessorName.Default's name, so requesting the default keeps whatever processor the
            // file already had.
            if (newHostSettings.Processor.ToString() != ProcessorName.Default.ToString())
            {
                var oldProcessorNode = oldHostNode.SelectSingleNode(ProcessorNode);
                var newProcessorNode = triPosConfig.CreateElement(ProcessorNode);
                newProcessorNode.InnerText = newHostSettings.Processor.ToString();
                oldHostNode.ReplaceChild(newProcessorNode, oldProcessorNode);
            }

            oldHostNode.ReplaceChild(newDriverNode, oldDriverNode);
            oldHostNode.ReplaceChild(newAutoReversalRetryLimitNode, oldAutoReversalRetryLimitNode);
            return oldHostNode;
        }
    }
}
