/*
 * Resolves the base URL of a gateway service (transaction, reporting or services) for a
 * TestModeDto. Each service's namespace constant keys an inner table that maps a mode to a URL,
 * and GetUrl looks up that pair. APPCONFIG skips the tables and reads the HostUrl app setting
 * instead. That setting is accepted only as an absolute http or https URI; anything else raises
 * ConfigurationErrorsException. GetHostUrl is a static shortcut that builds a new factory on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Shared.Host
{
    public class HostUrlFactory
    {
        internal const String TransactionUrlDevEmv = "http://devemv.example/Gateway.ExternalTransaction/ExternalHttpHandler.ashx";
        internal const String ServicesUrlDevEmv = "http://devemv.example/Gateway.ExternalServices/ExternalHttpHandler.ashx";
        internal const String ReportingUrlDevEmv = "http://devemv.example/Gateway.ExternalReporting/ExternalHttpHandler.ashx";

        internal const String TransactionUrlDev = "https://transaction.dev.internal.example/";
        internal const String ServicesUrlDev = "https://services.dev.internal.example/";
        internal const String ReportingUrlDev = "https://reporting.dev.internal.example/";
        
        internal const String TransactionUrlQA = "https://transaction.qa01.gateway.example/";
        internal const String ServicesUrlQA = "https://services.qa.internal.example/";
        internal const String ReportingUrlQA = "https://reporting.qa.internal.example/";

        internal const String TransactionUrlLocal = "http://ExternalTransactionlocal.dev.internal.example";
        internal const String ServicesUrlLocal = "http://ExternalServiceslocal.dev.internal.example";
        internal const String ReportingUrlLocal = "http://ExternalReportinglocal.dev.internal.example";
        
        /// <summary>
        /// Each namespace constant holds the same text as its live URL, but it acts as the outer
        /// lookup key in HostUrls, so callers pass the namespace, not a URL, to GetUrl.
        /// </summary>
        public const String ReportingNamespace = "https://reporting.gateway.example";
        public const String ReportingUrlLive = "https://reporting.gateway.example";
        public const String ReportingUrlCert = "https://certreporting.gateway.example";

        public const String ServicesNamespace = "https://services.gateway.example";
        public const String ServicesUrlLive = "https://services.gateway.example";
        public const String ServicesUrlCert = "https://certservices.gateway.example";

        public const String TransactionNamespace = "https://transaction.gateway.example";
        public const String TransactionUrlLive = "https://transaction.gateway.example";
        public const String TransactionUrlCert = "https://certtransaction.gateway.example";

        public const String HostedPaymentsUrlCert = "https://certtransaction.hostedcheckout.example";
        public const String HostedPaymentsUrlLive = "https://transaction.hostedcheckout.example";

        /// <summary>
        /// The outer key is a service namespace and the inner key is the mode. No inner table has
        /// an APPCONFIG entry because GetUrl handles that mode before any lookup, and all three
        /// tables send UKNOWN to the cert host. An unknown namespace or an unlisted mode throws
        /// KeyNotFoundException.
        /// </summary>
        readonly IDictionary<String, IDictionary<TestModeDto, String>> HostUrls =
            new Dictionary<String, IDictionary<TestModeDto, String>>
            {
                {
                    TransactionNamespace,
                    new Dictionary<TestModeDto, String>
                        {
                            { TestModeDto.PROD, TransactionUrlLive },
                            { TestModeDto.CERT, TransactionUrlCert },
                            { TestModeDto.QA, TransactionUrlQA },
                            { TestModeDto.DEV, TransactionUrlDev },
                            { TestModeDto.DEVEMV, TransactionUrlDevEmv },
                            { TestModeDto.LOCAL, TransactionUrlLocal },
                            { TestModeDto.UKNOWN, TransactionUrlCert }
                        }
                },
                {
                    ReportingNamespace,
                    new Dictionary<TestModeDto, String>
                        {
                            { TestModeDto.PROD, ReportingUrlLive },
                            { TestModeDto.CERT, ReportingUrlCert },
                            { TestModeDto.QA, ReportingUrlQA  },
                            { TestModeDto.DEV, ReportingUrlDev },
                            { TestModeDto.DEVEMV, ReportingUrlDevEmv },
                            { TestModeDto.LOCAL, ReportingUrlLocal },
                            { TestModeDto.UKNOWN, ReportingUrlCert }
                        }
                },
                {
                    ServicesNamespace,
                    new Dictionary<TestModeDto, String>
                        {
                            { TestModeDto.PROD, ServicesUrlLive },
                            { TestModeDto.CERT, ServicesUrlCert },
                            { TestModeDto.QA, ServicesUrlQA },
                            { TestModeDto.DEV, ServicesUrlDev },
                            { TestModeDto.DEVEMV, ServicesUrlDevEmv },
                            { TestModeDto.LOCAL, ServicesUrlLocal },
                            { TestModeDto.UKNOWN, ServicesUrlCert }
                        }
                }
            };

        /// <summary>
        /// APPCONFIG ignores nameSpace entirely, so GetUrl(ReportingNamespace, APPCONFIG) and
        /// GetUrl(TransactionNamespace, APPCONFIG) both return the one configured HostUrl.
        /// </summary>
        public String GetUrl(String nameSpace, TestModeDto testModeDto)
        {
            return testModeDto == TestModeDto.APPCONFIG
                       ? GetHostUrlFromAppConfig()
                       : HostUrls[nameSpace][testModeDto];
        }

        /// <summary>
        /// The tables are instance fields, so each call builds them afresh and nothing is cached
        /// between calls.
        /// </summary>
        public static String GetHostUrl(String nameSpace, TestModeDto testModeDto)
        {
            var hostUrlFactory = new HostUrlFactory();
            return hostUrlFactory.GetUrl(nameSpace, testModeDto);
        }

        /// <summary>
        /// Reads the raw "HostUrl" entry from appSettings and hands it unchanged to the validating
        /// overload below.
        /// </summary>
        private String GetHostUrlFromAppConfig()
        {
            var hostUrl = ConfigurationManager.AppSettings["HostUrl"];
            return GetHostUrlFromAppConfig(hostUrl);
        }

        /// <summary>
        /// The checks run in order and short-circuit: a blank value is rejected before parsing; a
        /// relative value such as "host/path" fails TryCreate with UriKind.Absolute; an ftp URI
        /// parses but fails the scheme test. Each case throws the same
        /// ConfigurationErrorsException.
        /// </summary>
        internal string GetHostUrlFromAppConfig(string appHostUrl)
        {
            Uri uriResult;
            if (appHostUrl.IsNullorWhitespace() || !Uri.TryCreate(appHostUrl, UriKind.Absolute, out uriResult) ||
                (uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps))
                throw new ConfigurationErrorsException("The AppSetting called HostUrl in app.config is an invalid URI. appconfig must have an appSetting key named 'HostUrl' and this value must include a valid uri ie http://www.google.com etc.");

            // Reaching this line means the parse succeeded. Uri.ToString returns the canonical
            // form, so an http URI with no path comes back ending in "/".
            return uriResult?.ToString();
        }
    }
}
