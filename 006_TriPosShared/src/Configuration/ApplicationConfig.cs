/*
 * Maps the application section of the XML configuration onto string backing properties. Typed
 * getters convert those strings on each read and fall back to fixed defaults when a value is empty
 * or unusable. Country, language and the culture built from them also depend on an appSettings
 * flag read through ConfigurationManager, so the XML values for them only count while that flag is
 * true. The getters never write back, so the backing strings stay exactly as loaded.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Xml.Serialization;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Shared.Configuration
{
    public class ApplicationConfig : CloneShallowBase<ApplicationConfig>, IConfigSection
    {
        /// <summary>
        /// Value BinFileName keeps when the XML has no binFileName element.
        /// </summary>
        public const string DefaultBinFileName = "UsBinFile.gz";

        /// <summary>
        /// Backing strings start empty, so an absent element reaches the typed getters as an empty
        /// string and selects their defaults.
        /// </summary>
        [XmlElement("testMode")]
        public string TestModeBacking { get; set; } = string.Empty;

        [XmlElement("enhancedLaneStatus")]
        public string EnhancedLaneStatusBacking { get; set; } = string.Empty;

        [XmlElement("quickChip")]
        public string QuickChipBacking { get; set; } = string.Empty;

        [XmlElement("quickChipDataLifetime")]
        public string QuickChipDataLifetimeBacking { get; set; } = string.Empty;

        [XmlElement("returnResponseBeforeCardRemoval")]
        public string ReturnResponseBeforeCardRemovalBacking { get; set; } = string.Empty;

        [XmlElement("countryCode")]
        public string CountryCodeBacking { get; set; } = string.Empty;

        [XmlElement("language")]
        public string LanguageBacking { get; set; } = string.Empty;

        [XmlElement("checkForPreReadId")]
        public string CheckForPreReadIdBacking { get; set; } = string.Empty;

        public ApplicationConfig()
        {
            // XmlSerializer runs this constructor before applying elements, so a binFileName in
            // the XML replaces this default.
            BinFileName = DefaultBinFileName;
        }

        [XmlElement("binFileName")]
        public string BinFileName { get; set; }

        [XmlElement("pinPadIdleMessage")]
        public string PinPadIdleMessage { get; set; }

        public TestModeDto TestMode
        {
            get
            {
                return ResolveTestMode(TestModeBacking);
            }
        }

        [XmlElement("expressRequestTimeOut")]
        public string ExpressRequestTimeOutBacking { get; set; }

        public int ExpressRequestTimeOut
        {
            get
            {
                // The raw string goes to ToIntWithDefault with 65 as the default and 40 and 65 as
                // further arguments.
                return ExpressRequestTimeOutBacking.ToIntWithDefault(65, 40, 65);
            }
        }

        private static TestModeDto ResolveTestMode(string value)
        {
            // Matching is trimmed and case-folded: "True" or " true " gives CERT, "FALSE" gives
            // PROD, and blank or whitespace-only text also gives CERT.
            switch(value.Trim().ToLower())
            {
                case "true": return TestModeDto.CERT;
                case "false": return TestModeDto.PROD;
                case "": return TestModeDto.CERT;
                // Any other text is handed untrimmed to ParseToEnum and read as a TestModeDto
                // member name.
                default: return value.ParseToEnum<TestModeDto>();
            }
        }

        static public bool IsTestMode(TestModeDto? testMode)
        {
            // Only PROD counts as live; CERT, any other member and a null argument all return
            // true.
            return (testMode != TestModeDto.PROD);
        }
        [XmlElement("corsAllowedOrigins")]
        public string CorsAllowedOrigins { get; set; }

        [XmlElement("defaultRebootTime")]
        public string DefaultRebootTimeBacking { get; set; }

        public TimeSpan GetDefaultRebootTime()
        {
            // Fallback of 03:00, returned whenever the configured value is empty or fails to
            // convert.
            TimeSpan value = new TimeSpan(3, 0, 0);
            try
            {
                if (!string.IsNullOrEmpty(DefaultRebootTimeBacking))
                {
                    return DefaultRebootTimeBacking.ToRebootTime();
                }
                else
                {
                    Log.Warn($"Default reboot time is not set.  Default value of {value.ToRebootTimeString()} will be used.");
                }
            }
            catch
            {
                // Any exception thrown by ToRebootTime is caught here and only logged, so callers
                // always get a TimeSpan.
                Log.Error($"Default reboot time {DefaultRebootTimeBacking} is not valid.  It needs to be specified in the 24 hour HH:MM or HHMM format.  Default value of {value.ToRebootTimeString()} will be used.");
            }
            return value;
        }

        public bool EnhancedLaneStatus
        {
            get { return EnhancedLaneStatusBacking.ToBoolWithDefault(false); }
        }

        public bool QuickChip
        {
            get { return QuickChipBacking.ToBoolWithDefault(false); }
        }

        public int QuickChipDataLifetime
        {
            get { return QuickChipDataLifetimeBacking.ToIntWithDefault(240); }
        }

        public bool ReturnResponseBeforeCardRemoval
        {
            get { return ReturnResponseBeforeCardRemovalBacking.ToBoolWithDefault(true); }
        }

        public CountryCode CountryCode
        {
            get
            {
                // The Canada flag is read from appSettings on every access; while it is false the
                // XML countryCode is ignored and the result is Usa.
                bool status = GetEnableVelterexCanadaFeatureFromAppConfig();
                return !status ? CountryCode.Usa : CountryCodeBacking.ToEnumOrDefault(CountryCode.Usa, true);
            }
        }

        public LanguageCode Language
        {
            get
            {
                bool status = GetEnableVelterexCanadaFeatureFromAppConfig();
                return !status ? LanguageCode.English : LanguageBacking.ToEnumOrDefault(LanguageCode.English, true);
            }
        }

        public CultureInfo CultureInfo
        {
            get
            {
                return ResolveCultureInfo(CountryCode, Language);
            }
        }

        public bool CheckForPreReadId
        {
            get { return CheckForPreReadIdBacking.ToBoolWithDefault(false); }
        }

        /// <summary>
        /// Usa gives en-US; Can gives fr-CA for French and en-CA for any other language; any other
        /// country falls back to the thread's current culture.
        /// </summary>
        private static CultureInfo ResolveCultureInfo(CountryCode countryCode,LanguageCode languageCode)
        {
            if (countryCode == CountryCode.Usa)
            {
                return CultureInfo.GetCultureInfo("en-us");
            }
            else if (countryCode == CountryCode.Can)
            {
                if (languageCode == LanguageCode.French)
                {
                    return CultureInfo.GetCultureInfo("fr-ca");

                }
                else
                {
                    return CultureInfo.GetCultureInfo("en-ca");
                }
            }
            else
            {
                return CultureInfo.CurrentCulture;
            }
        }

        private bool GetEnableVelterexCanadaFeatureFromAppConfig()
        {
            // A missing key comes back from AppSettings as null and reaches ToBoolWithDefault with
            // false as the default.
            string enabled = ConfigurationManager.AppSettings["EnableVelterexCanadaFeature"];
            return enabled.ToBoolWithDefault(false);
        }

        public bool GetEnableStandardizeTransactionFeatureFromAppConfig()
        {
            // Read fresh on every call, like the Canada flag, with false as the default for this
            // key.
            string enabled = ConfigurationManager.AppSettings["StandardizeTransaction"];
            return enabled.ToBoolWithDefault(false);
        }        
    }
}
