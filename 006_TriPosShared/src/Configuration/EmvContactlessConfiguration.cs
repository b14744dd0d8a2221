using System;
using System.Xml.Serialization;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// These parameters will be applied to tag 9F5A: Contactless EMV Capabilities
    /// </summary>
    [Serializable]
    public class EmvContactlessConfiguration
    {
        /// <summary>
        /// 3 bytes in hex format, letter required to be upper-case
        /// </summary>
        [XmlElement("terminalCapability", IsNullable = true)]
        public string TerminalCapability { get; set; }

        /// <summary>
        /// 5 bytes in hex format, letter required to be upper-case
        /// </summary>
        [XmlElement("additionalTerminalCapability", IsNullable = true)]
        public string AdditionalTerminalCapability { get; set; }
    }
}
