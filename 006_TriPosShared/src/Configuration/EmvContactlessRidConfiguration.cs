/*
 * Carries the contactless settings for one RID, read from the contactlessConfiguration child of a
 * RID entry. These are the kernel choice, three decimal amount limits and a set of optional string
 * values.
 */
using System;
using System.Xml.Serialization;
using TriPos.Shared.Common;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// Contactless settings for a single RID
    /// </summary>
    [Serializable]
    public class EmvContactlessRidConfiguration
    {
        [XmlElement("kernel")]
        public EmvContactlessKernel Kernel { get; set; }

        /// <summary>
        /// The three decimal limits are value types, so a missing element deserializes as zero
        /// rather than null.
        /// </summary>
        [XmlElement("terminalFloorLimit")]
        public decimal TerminalFloorLimit { get; set; }

        [XmlElement("cvmRequiredLimit")]
        public decimal CvmRequiredLimit { get; set; }

        [XmlElement("maximumTransactionAmount")]
        public decimal MaximumTransactionAmount { get; set; }

        /// <summary>
        /// EmvConfiguration.Validate never inspects these strings. It only looks at string
        /// properties of the RID itself, and this nested object is not a string.
        /// </summary>
        [XmlElement("terminalActionCodeDefault", IsNullable = true)]
        public string TerminalActionCodeDefault { get; set; }

        [XmlElement("terminalActionCodeDenial", IsNullable = true)]
        public string TerminalActionCodeDenial { get; set; }

        [XmlElement("terminalActionCodeOnline", IsNullable = true)]
        public string TerminalActionCodeOnline { get; set; }

        [XmlElement("terminalTransactionQualifiers", IsNullable = true)]
        public string TerminalTransactionQualifiers { get; set; }

        [XmlElement("additionalTerminalCapability", IsNullable = true)]
        public string AdditionalTerminalCapability { get; set; }

        [XmlElement("terminalCapability", IsNullable = true)]
        public string TerminalCapability { get; set; }

        [XmlElement("interacRetryLimit", IsNullable = true)]
        public string InteracRetryLimit { get; set; }

        [XmlElement("terminalInterchangeProfile", IsNullable = true)]
        public string TerminalInterchangeProfile { get; set; }
    }
}
