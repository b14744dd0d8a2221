using System;
using System.Xml.Serialization;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// Serialization of a multi-purpose merchant kernel configuration file
    /// </summary>
    [Serializable]
    public class EmvRidConfiguration
    {
        /// <summary>
        /// 5 bytes in hex format, the leftmost 5 bytes of an AID registered by payment industry participant for use with an IC card
        /// issued in the country concerned, letter required to be upper-case
        /// </summary>
        [XmlElement("rid", IsNullable = true)]
        public string Rid { get; set; }

        /// <summary>
        /// Human readable name of the acquirer
        /// </summary>
        [XmlElement("name", IsNullable = true)]
        public string Name { get; set; }

        /// <summary>
        /// Target percentage percent of random transaction selection
        /// </summary>
        [XmlElement("randomSelectionTargetPercentage", IsNullable = false)]
        public byte RandomSelectionTargetPercentage { get; set; }

        /// <summary>
        /// Transactions greater than or equal to terminalFloorLimit must be processed online
        /// </summary>
        [XmlElement("terminalFloorLimit", IsNullable = false)]
        public decimal TerminalFloorLimit { get; set; }
        /// <summary>
        ///  Minimum offset from terminalFloorLimit for random selection
        /// </summary>
        [XmlElement("randomSelectionThreshold", IsNullable = false)]
        public decimal RandomSelectionThreshold { get; set; }

        /// <summary>
        /// Maximum percent of random transaction selection
        /// </summary>
        [XmlElement("randomSelectionMaximumTargetPercentage", IsNullable = false)]
        public byte RandomSelectionMaximumTargetPercentage { get; set; }

        /// <summary>
        /// 5 bytes in hexadecimal format, this setting will be applied to tag 9F0D: IAC (Issuer Action Code) Default. Letter required to be upper-case
        /// </summary>
        [XmlElement("terminalActionCodeDefault", IsNullable = true)]
        public string TerminalActionCodeDefault { get; set; }

        /// <summary>
        /// 5 bytes in hexadecimal format, this setting will be applied to tag 9F0E: IAC (Issuer Action Code) Denial. Letter required to be upper-case
        /// </summary>
        [XmlElement("terminalActionCodeDenial", IsNullable = true)]
        public string TerminalActionCodeDenial { get; set; }

        /// <summary>
        /// 5 bytes in hexadecimal format, this setting will be applied to tag 9F0F: IAC (Issuer Action Code) Online. Letter required to be upper-case
        /// </summary>
        [XmlElement("terminalActionCodeOnline", IsNullable = true)]
        public string TerminalActionCodeOnline { get; set; }

        /// <summary>
        /// This setting will be applied to the 9F56 : Issuer Authentication Indicator
        /// </summary>
        [XmlElement("defaultTransactionCertificateDataObjectList", IsNullable = true)]
        public string DefaultTransactionCertificateDataObjectList { get; set; }

        /// <summary>
        /// This setting will be applied to the dynamicDataAuthenticationDataObjectList tag DF8109 : DynamicDataAuthorizationDataObjectList
        /// </summary>
        [XmlElement("defaultDynamicDataAuthenticationDataObjectList", IsNullable = true)]
        public string DefaultDynamicDataAuthenticationDataObjectList { get; set; }

        /// <summary>
        /// This setting will be appliied to the 9F01 : Acquirer Id
        /// </summary>
        [XmlElement("acquirerId", IsNullable = true)]
        public string AcquirerId { get; set; }

        /// <summary>
        /// This setting will be applied to the tag DF8123 : ApplicationSelectionIndicator
        /// </summary>
        [XmlElement("applicationSelectionIndicator", IsNullable = false)]
        public bool ApplicationSelectionIndicator { get; set; }

        /// <summary>
        /// This setting will be applied to the tag DF8110 : Prompt for Application Selection
        /// </summary>
        [XmlElement("applicationSelectionPrompt", IsNullable = false)]
        public bool ApplicationSelectionPrompt { get; set; }

        /// <summary>
        /// This can be the single configuration file to hold all AID configuration tags for all supported acquirers
        /// </summary>
        [XmlElement("aidConfiguration", IsNullable = true)]
        public EmvAidConfiguration[] AidConfigurations { get; set; }

        /// <summary>
        /// Not a string, so validation neither requires nor checks it.
        /// </summary>
        [XmlElement("contactlessConfiguration", IsNullable = true)]
        public EmvContactlessRidConfiguration ContactlessConfiguration { get; set; }
    }

}
