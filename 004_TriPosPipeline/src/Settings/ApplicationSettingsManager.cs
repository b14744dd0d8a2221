/*
 * Reads and rewrites the application element of an XML config file. GetSetting loads the file,
 * takes the first application element found anywhere in it and copies each child's text into an
 * ApplicationSetting, normalising a four-digit reboot time; any exception yields null. Update
 * loads the same file and builds a brand-new application element from the setting via
 * ConstructApplicationNode. It swaps that element in for the old one under the root and saves
 * between the injected factory's changing and changed notifications. Nothing is cached, so each
 * call re-reads the file from disk.
 */
using System;
using System.Xml;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Settings
{
    public class ApplicationSettingsManager : ISettingsManager<ApplicationSetting>
    {
        /// <summary>
        /// Element names used when writing; CountryCode, ReturnResponseBeforeCardRemoval, Language,
        /// ExpressRequestTimeOut and CheckForPreReadId also serve as XPath expressions in
        /// GetSetting.
        /// </summary>
        private const string ApplicationNode = "application";
        private const string BinFileNameNode = "binFileName";
        private const string PinPadMessageNode = "pinPadIdleMessage";
        private const string CorsAllowedOriginsNode = "corsAllowedOrigins";
        private const string TestModeNode = "testMode";
        private const string EnhancedLaneStatusNode = "enhancedLaneStatus";
        private const string DefaultRebootTimeNode = "defaultRebootTime";
        private const string QuickChipNode = "quickChip";
        private const string CountryCode = "countryCode";
        private const string ReturnResponseBeforeCardRemoval = "returnResponseBeforeCardRemoval";
        private const string Language = "language";
        private const string ExpressRequestTimeOut = "expressRequestTimeOut";
        private const string CheckForPreReadId = "checkForPreReadId";
        private const string QuickChipDataLifetimeNode = "quickChipDataLifetime";

        /// <summary>
        /// '//application' matches the first application element in document order at any depth,
        /// not only under the root; the descendant:: paths below are evaluated relative to that
        /// element and match at any depth beneath it.
        /// </summary>
        private const string ApplicationRootXmlPath = "//application";
        private const string BinFileNameXmlPath = "descendant::binFileName";
        private const string PinPadIdleMessageXmlPath = "descendant::pinPadIdleMessage";
        private const string TestModeXmlPath = "descendant::testMode";
        private const string EnhancedLaneStatusXmlPath = "descendant::enhancedLaneStatus";
        private const string CorsAllowedOriginsXmlPath = "descendant::corsAllowedOrigins";
        private const string DefaultRebootTimeXmlPath = "descendant::defaultRebootTime";
        private const string QuickChipXmlPath = "descendant::quickChip";
        private const string QuickChipDataLifetimeXmlPath = "descendant::quickChipDataLifetime";

        /// <summary>
        /// Used only by Update, around the save; GetSetting never touches it.
        /// </summary>
        private readonly IDistributedConfigFactory configChangeNotifier;

        public ApplicationSettingsManager(IDistributedConfigFactory configChangeNotifier)
        {
            this.configChangeNotifier = configChangeNotifier;
        }

        /// <summary>
        /// Gets the <see cref="ApplicationSetting"/> from the config file.  If the whole ApplicationSetting node is incorrect or doesn't exist, then a null object will be returned.  If a subnode / collection is incorrect or does not exist, it will be omitted from the serialization process and will instead use default values when deserializing.
        /// </summary>
        /// <param name="triPosConfigLocation">Full path to where the triPOS.config file is located on disk.</param>
        /// <returns>A constructed setting that we read from the config file.  If the triposconfigLocation is incorrect or if there was a problem parsing out the ApplicationSetting node, this will return null.</returns>
        public ApplicationSetting GetSetting(string triPosConfigLocation)
        {
            var triPosConfig = new XmlDocument();

            try
            {
                // A missing or malformed file throws here and lands in the catch, which returns
                // null.
                triPosConfig.Load(triPosConfigLocation);

                var applicationNode = triPosConfig.SelectSingleNode(ApplicationRootXmlPath);

                // The last five entries pass bare element names as XPath, which select only direct
                // children of the application element, whereas the descendant:: paths find the
                // other values at any depth.
                var setting = new ApplicationSetting
                {
                    TestMode = applicationNode.GetSingleNodeXmlValue(TestModeXmlPath),
                    EnhancedLaneStatus = applicationNode.GetSingleNodeXmlValue(EnhancedLaneStatusXmlPath),
                    PinPadIdleMessage = applicationNode.GetSingleNodeXmlValue(PinPadIdleMessageXmlPath),
                    BinFileName = applicationNode.GetSingleNodeXmlValue(BinFileNameXmlPath),
                    CorsAllowedOrigins = applicationNode.GetSingleNodeXmlValue(CorsAllowedOriginsXmlPath),
                    DefaultRebootTime = applicationNode.GetSingleNodeXmlValue(DefaultRebootTimeXmlPath),
                    QuickChip = applicationNode.GetSingleNodeXmlValue(QuickChipXmlPath),
                    QuickChipDataLifetime = applicationNode.GetSingleNodeXmlValue(QuickChipDataLifetimeXmlPath),
                    CountryCode = applicationNode.GetSingleNodeXmlValue(CountryCode),
                    ReturnResponseBeforeCardRemoval = applicationNode.GetSingleNodeXmlValue(ReturnResponseBeforeCardRemoval),
                    Language = applicationNode.GetSingleNodeXmlValue(Language),
                    ExpressRequestTimeOut = applicationNode.GetSingleNodeXmlValue(ExpressRequestTimeOut),
                    CheckForPreReadId = applicationNode.GetSingleNodeXmlValue(CheckForPreReadId)
                };

                //Insert a colon in the format if it doesn't exist
                if (setting.DefaultRebootTime != null && !setting.DefaultRebootTime.Contains(":") && setting.DefaultRebootTime.Length == 4)
                {
                    // For example '0300' becomes '03:00'; values like '3:00', '300' or '03:00'
                    // pass through unchanged because only a four-character string without a colon
                    // is rewritten.
                    setting.DefaultRebootTime = setting.DefaultRebootTime.Insert(2, ":");
                }

                return setting;
            }
            catch (Exception ex)
            {
                // Logged at trace level only; callers must treat null as 'could not read'.
                Log.Trace($"Unable to get the application settings from the triPOS.config [{triPosConfigLocation}].", ex);
                return null;
            }
        }

        public bool Update(ApplicationSetting request, string triPosConfigLocation)
        {
            try
            {
                var triPosConfig = new XmlDocument();
                triPosConfig.Load(triPosConfigLocation);

                // The new element is created from the same document so it can be inserted into it.
                var applicationNode = ConstructApplicationNode(triPosConfig, request);

                var oldApplicationNode = triPosConfig.SelectSingleNode(ApplicationRootXmlPath);
                // ReplaceChild on the document element requires the selected application element
                // to be its direct child; otherwise it throws and the method returns false without
                // saving. The whole element is swapped, so child elements that
                // ConstructApplicationNode does not write are dropped from the file.
                triPosConfig.DocumentElement.ReplaceChild(applicationNode, oldApplicationNode);

                // Listeners hear NotifyOfChanging before the write and NotifyOfChange only after
                // Save succeeds; if Save throws, the second notification is skipped and false is
                // returned.
                configChangeNotifier.NotifyOfChanging();
                triPosConfig.Save(triPosConfigLocation);
                configChangeNotifier.NotifyOfChange();

                return true;
            }
            catch (Exception ex)
            {
                Log.Trace($"An error occurred while trying to update the application settings in the config file: [{triPosConfigLocation}].", ex);
                return false;
            }
        }

        /// <summary>
        /// Builds a detached application element in the given document; children are written in
        /// this fixed order regardless of their order in the original file.
        /// </summary>
        private static XmlNode ConstructApplicationNode(XmlDocument triPosConfig, ApplicationSetting request)
        {
            var node = triPosConfig.CreateElement(ApplicationNode);

            node.AddNode(triPosConfig, TestModeNode, request.TestMode);
            node.AddNode(triPosConfig, EnhancedLaneStatusNode, request.EnhancedLaneStatus);
            node.AddNode(triPosConfig, PinPadMessageNode, request.PinPadIdleMessage);
            node.AddNode(triPosConfig, QuickChipNode, request.QuickChip);
            node.AddNode(triPosConfig, QuickChipDataLifetimeNode, request.QuickChipDataLifetime);
            node.AddNode(triPosConfig, CountryCode, request.CountryCode);
            node.AddNode(triPosConfig, ReturnResponseBeforeCardRemoval, request.ReturnResponseBeforeCardRemoval);
            node.AddNode(triPosConfig, Language, request.Language);
            node.AddNode(triPosConfig, ExpressRequestTimeOut, request.ExpressRequestTimeOut);
            node.AddNode(triPosConfig, CheckForPreReadId, request.CheckForPreReadId);
            // A null reboot time is written as an empty string rather than passed through as null.
            node.AddNode(triPosConfig, DefaultRebootTimeNode, request.DefaultRebootTime ?? string.Empty);

            // Without a bin file name the element is left out of the new node entirely.
            if (request.BinFileName != null)
            {
                node.AddNode(triPosConfig, BinFileNameNode, request.BinFileName);
            }

            var isValidUri = Uri.TryCreate(request.CorsAllowedOrigins, UriKind.Absolute, out var newUri);
            var isAllowedOriginsStar = request.CorsAllowedOrigins == "*";
            var isEmptySet = request.CorsAllowedOrigins == string.Empty;

            // && binds tighter than ||, so the value is written when it parses as an absolute URI,
            // equals '*', or is empty; anything else, including null, leaves corsAllowedOrigins
            // out of the new element and so removes it from the file.
            if (request.CorsAllowedOrigins != null && isValidUri || isAllowedOriginsStar || isEmptySet)
            {
                node.AddNode(triPosConfig, CorsAllowedOriginsNode, request.CorsAllowedOrigins);
            }
            return node;
        }
    }
}
