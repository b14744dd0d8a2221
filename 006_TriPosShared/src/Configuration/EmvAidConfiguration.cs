/*
 * Binds one AID entry from XML. PIX, name, version, risk management data, contactless capability
 * values and PayPass kernel data are kept as raw strings, alongside a nested PayPass contactless
 * object. Nothing here parses or checks these values. Null members are written as nil elements
 * because every element allows null.
 */
using System;
using System.Xml.Serialization;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// This class encapsulates the container configuration of an /AIDConfigurations/AID element.
    /// </summary>
    [Serializable]
    public class EmvAidConfiguration
    {
        [XmlElement("pix", IsNullable = true)]
        public string Pix { get; set; }

        [XmlElement("name", IsNullable = true)]
        public string Name { get; set; }

        [XmlElement("applicationVersionNumber", IsNullable = true)]
        public string ApplicationVersionNumber { get; set; }

        [XmlElement("terminalRiskManagementData", IsNullable = true)]
        public string TerminalRiskManagementData { get; set; }

        /// <summary>
        /// These element names start with a capital letter, unlike their neighbours, and
        /// XmlSerializer matches names by exact case.
        /// </summary>
        [XmlElement("ContactlessCardDataInputCapability", IsNullable = true)]
        public string ContactlessCardDataInputCapability { get; set; }

        [XmlElement("ContactlessCvmCapabilityCvmRequired", IsNullable = true)]
        public string ContactlessCvmCapabilityCvmRequired { get; set; }

        [XmlElement("ContactlessCvmCapabilityCvmNotRequired", IsNullable = true)]
        public string ContactlessCvmCapabilityCvmNotRequired { get; set; }

        [XmlElement("PaypassKernelConfiguration", IsNullable = true)]
        public string PaypassKernelConfiguration { get; set; }

        [XmlElement("payPassContactlessConfiguration", IsNullable = true)]
        public EmvPayPassContactlessConfiguration payPassContactlessConfiguration { get; set; }
        
    }

}
