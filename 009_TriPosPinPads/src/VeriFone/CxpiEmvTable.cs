/*
 * Plain data holders for an EMV configuration table. The top-level table keeps terminal settings
 * as string pairs, a list of supported scheme names and one configuration per scheme. Each scheme
 * configuration has a name, a settings dictionary and a list of AIDs, where each AID is its own
 * dictionary. The constructors start every collection empty, so callers can add entries without
 * creating the collections first. The section classes hold named settings as key/value pairs under
 * a section name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TriPos.PinPads.VeriFone
{
    public class CxpiEmvTable
    {
        /// <summary>
        /// Starting the collections empty means a freshly built table yields zero terminal
        /// settings, schemes and configurations rather than null; the setters can still replace
        /// them with null.
        /// </summary>
        public CxpiEmvTable()
        {
            Terminal = new Dictionary<string, string>();
            SupportedSchemes = new List<string>();
            SchemeConfigurations = new List<CxpiEmvTableSchemeConfiguration>();
        }

        /// <summary>
        /// Terminal-wide settings keyed by setting name; with a dictionary, a key can appear only
        /// once.
        /// </summary>
        public Dictionary<string, string> Terminal { get; set; }

        /// <summary>
        /// Scheme names kept separately from SchemeConfigurations; no code here checks that the two
        /// lists match.
        /// </summary>
        public List<string> SupportedSchemes { get; set; }

        public List<CxpiEmvTableSchemeConfiguration> SchemeConfigurations { get; set; }
    }

    public class CxpiEmvTableSchemeConfiguration
    {
        public CxpiEmvTableSchemeConfiguration()
        {
            // Both collections start empty, so a scheme with no settings or AIDs still iterates as
            // zero items.
            this.Configuration = new Dictionary<string, string>();
            Aids = new List<Dictionary<string, string>>();
        }

        public string Name { get; set; }

        public Dictionary<string, string> Configuration { get; set; }

        /// <summary>
        /// One dictionary per application, so two AIDs under the same scheme keep separate settings
        /// even when they use the same keys.
        /// </summary>
        public List<Dictionary<string, string>> Aids { get; set; }
    }

    public class CxpiEmvTableSchemeConfigurationAidSection
    {
        /// <summary>
        /// Each property below pairs a setting key with its value; SectionName names the group they
        /// belong to.
        /// </summary>
        public string SectionName { get; set; }

        public KeyValuePair<string, string> SupportedAid { set; get; }

        public KeyValuePair<string, string> AppName { set; get; }

        public KeyValuePair<string, string> PartialNameAllowed { set; get; }

        public KeyValuePair<string, string> TerminalApplicationVersionNumber { set; get; }

        public KeyValuePair<string, string> SecondTerminalApplicationVersionNumber { set; get; }
    }

    public class CxpiEmvTableSchemeConfigurationConfigSection
    {
        public string SectionName { get; set; }
        /// <summary>
        /// The amount and threshold settings carry decimal values, and all other settings in this
        /// section carry string values.
        /// </summary>
        public KeyValuePair<string, decimal> FloorLimit { set; get; }
        public KeyValuePair<string, decimal> RandomSelectionThreshold { set; get; }
        public KeyValuePair<string, decimal> TargetRandomSelectionThreshold { set; get; }
        public KeyValuePair<string, decimal> RandomSelectionMaximumTargetPercentage { set; get; }
        public KeyValuePair<string, string> TerminalActionCodeDefault { set; get; }
        public KeyValuePair<string, string> TerminalActionCodeDenial { set; get; }
        public KeyValuePair<string, string> TerminalActionCodeOnline { set; get; }
        public KeyValuePair<string, string> DefaultTransactionCertificateDataObjectList { set; get; }
        public KeyValuePair<string, string> DefaultDynamicDataAuthenticationDataObjectList { set; get; }
        public KeyValuePair<string, string> CountryCode { set; get; }
        public KeyValuePair<string, string> TermCapabilities { set; get; }
        public KeyValuePair<string, string> AddTermCapabilities { set; get; }
        public KeyValuePair<string, string> TerminalType { set; get; }
        public KeyValuePair<string, string> MerchCatCode { set; get; }
        public KeyValuePair<string, string> MerchId { set; get; }
        public KeyValuePair<string, string> CdaMode { set; get; }
        public KeyValuePair<string, string> PosEntryMode { set; get; }
        public KeyValuePair<string, string> SecurityLimit { set; get; }
        public KeyValuePair<string, string> TermCapBelowSecLimit { set; get; }
        public KeyValuePair<string, string> AppFlowCapabilities { set; get; }
        public KeyValuePair<string, string> FallbackHandling { set; get; }
    }

    public class CxpiEmvTableTerminal
    {
        /// <summary>
        /// Same layout as the scheme sections: a section name plus one key/value pair per terminal
        /// setting, all as strings.
        /// </summary>
        public string SectionName { set; get; }

        public KeyValuePair<string, string> TerminalId { set; get; }

        public KeyValuePair<string, string> TerminalType { set; get; }

        public KeyValuePair<string, string> Capabilities { set; get; }

        public KeyValuePair<string, string> AdditionalCapabilities { set; get; }

        public KeyValuePair<string, string> CountryCode { set; get; }

        public KeyValuePair<string, string> CurrencyCode { set; get; }

        public KeyValuePair<string, string> CurrencyExponent { set; get; }
    }
}
