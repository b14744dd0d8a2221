/*
 * Resolves the base address of one of three gateway services (transaction, services or reporting)
 * for a given environment mode. GetHostUrl either takes the APPCONFIG branch, which reads the
 * HostUrl app setting and validates it through GetHostUrlFromAppConfig, or indexes the fixed
 * two-level HostUrls table by namespace key and mode. The table is filled when an instance is
 * created and is not modified afterwards. No call order is needed: each call stands alone, and the
 * app setting is read again on every APPCONFIG call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
namespace TriPos.Hosts.Express.HostUrl
{
    /// <summary>
    /// Maps a host namespace and a test mode to the base URL of the gateway, or reads the URL from
    /// app.config when the mode is APPCONFIG.
    /// </summary>
    public class DirectHostUrlFactory : IHostUrlFactory
    {
        public const string ReportingUrlLive = "https://reporting.elementexpress.com";
        public const string ReportingUrlCert = "https://certreporting.elementexpress.com";
        public const string ServicesUrlLive = "https://services.elementexpress.com";
        public const string ServicesUrlCert = "https://certservices.elementexpress.com";
        /// <summary>
        /// The DEVEMV addresses point at handler paths on one host, while the other non-live modes
        /// use a separate host per service.
        /// </summary>
        internal const string TransactionUrlDevEmv = "http://devemv.example/ExternalTransaction/ExternalHttpHandler.ashx";
        internal const string ServicesUrlDevEmv = "http://devemv.example/ExternalServices/ExternalHttpHandler.ashx";
        internal const string ReportingUrlDevEmv = "http://devemv.example/ExternalReporting/ExternalHttpHandler.ashx";
        internal const string TransactionUrlDev = "https://transaction.dev.example/";
        internal const string ServicesUrlDev = "https://services.dev.example/";
        internal const string ReportingUrlDev = "https://reporting.dev.example/";
        internal const string TransactionUrlQA = "https://transaction.qa.example/";
        internal const string ServicesUrlQA = "https://services.qa.example/";
        internal const string ReportingUrlQA = "https://reporting.qa.example/";
        internal const string TransactionUrlLocal = "http://externaltransaction.local.example";
        internal const string ServicesUrlLocal = "http://externalservices.local.example";
        internal const string ReportingUrlLocal = "http://externalreporting.local.example";
        public const string TransactionUrlLive = "https://transaction.elementexpress.com";
        public const string TransactionUrlCert = "https://certtransaction.elementexpress.com";
        public const string HostedPaymentsUrlCert = "https://certtransaction.hostedpayments.com";
        public const string HostedPaymentsUrlLive = "https://transaction.hostedpayments.com";

        /// <summary>
        /// Keyed first by namespace, then by test mode; each namespace must list every mode except
        /// APPCONFIG, or the lookup in GetHostUrl throws KeyNotFoundException.
        /// </summary>
        readonly IDictionary<string, Dictionary<TestModeDto, string>> HostUrls = new Dictionary<string, Dictionary<TestModeDto, string>>
        {
            {
                HostUrlNamespaces.TransactionNamespace, new Dictionary<TestModeDto, string>
                {
                    {TestModeDto.PROD, TransactionUrlLive},
                    {TestModeDto.CERT, TransactionUrlCert},
                    {TestModeDto.QA, TransactionUrlQA},
                    {TestModeDto.DEV, TransactionUrlDev},
                    {TestModeDto.DEVEMV, TransactionUrlDevEmv},
                    {TestModeDto.LOCAL, TransactionUrlLocal},
                    {TestModeDto.UKNOWN, TransactionUrlCert}
                }
            },
            {
                HostUrlNamespaces.ReportingNamespace, new Dictionary<TestModeDto, string>
                {
                    {TestModeDto.PROD, ReportingUrlLive},
                    {TestModeDto.CERT, ReportingUrlCert},
                    {TestModeDto.QA, ReportingUrlQA},
                    {TestModeDto.DEV, ReportingUrlDev},
                    {TestModeDto.DEVEMV, ReportingUrlDevEmv},
                    {TestModeDto.LOCAL, ReportingUrlLocal},
                    {TestModeDto.UKNOWN, ReportingUrlCert}
                }
            },
            {
                HostUrlNamespaces.ServicesNamespace, new Dictionary<TestModeDto, string>
                {
                    {TestModeDto.PROD, ServicesUrlLive},
                    {TestModeDto.CERT, ServicesUrlCert},
                    {TestModeDto.QA, ServicesUrlQA},
                    {TestModeDto.DEV, ServicesUrlDev},
                    {TestModeDto.DEVEMV, ServicesUrlDevEmv},
                    {TestModeDto.LOCAL, ServicesUrlLocal},
                    {TestModeDto.UKNOWN, ServicesUrlCert}
                }
            }
        };

        /// <summary>
        /// The mode defaults to CERT, and UKNOWN maps to the CERT addresses. For example,
        /// (TransactionNamespace, PROD) gives TransactionUrlLive, and (ReportingNamespace, UKNOWN)
        /// gives ReportingUrlCert.
        /// </summary>
        public string GetHostUrl(string nameSpace, TestModeDto testModeDto = TestModeDto.CERT)
        {
            // APPCONFIG is not in HostUrls, so it has to be handled before the lookup; the
            // namespace is ignored and all three namespaces share one configured address.
            if (testModeDto == TestModeDto.APPCONFIG)
            {
                return GetHostUrlFromAppConfig();
            }

            // A namespace string that is not one of the three keys also throws
            // KeyNotFoundException. Each key has the same text as that service's live URL, so
            // passing ServicesUrlLive as the namespace resolves exactly like ServicesNamespace.
            return HostUrls[nameSpace][testModeDto];
        }

        string GetHostUrlFromAppConfig()
        {
            // This reads the setting without caching it, so a changed config value takes effect on
            // the next APPCONFIG call.
            var appHostUrl = ConfigurationManager.AppSettings["HostUrl"];
            return GetHostUrlFromAppConfig(appHostUrl);
        }

        /// <summary>
        /// This takes the raw setting value, which keeps the validation separate from
        /// ConfigurationManager so it can be called directly with any string.
        /// </summary>
        internal string GetHostUrlFromAppConfig(string appHostUrl)
        {
            Uri uriResult;
            if (appHostUrl.IsNullorWhitespace() || !Uri.TryCreate(appHostUrl, UriKind.Absolute, out uriResult) ||
                (uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps))
            {
                throw new ConfigurationErrorsException("The AppSetting called HostUrl in app.config is an invalid URI. appconfig must have an appSetting key named 'HostUrl' and this value must include a valid uri ie http://www.google.com etc.");
            }
            return uriResult?.ToString();
        }
    }
}
