using System;
using System.Xml.Serialization;

namespace TriPos.Pipeline.Settings.Models
{
    /// <summary>
    /// XML-serialisable view of the application section. Every value is held as text, whatever its
    /// meaning.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "application")]
    public class ApplicationSetting
    {
        /// <summary>
        /// Gets or sets the value of the test mode configuration.
        /// </summary>
        [XmlElement("testMode")]
        public string TestMode { get; set; }

        /// <summary>
        /// Gets or sets the value of the pin pad idle message configuration.
        /// </summary>
        [XmlElement("pinPadIdleMessage")]
        public string PinPadIdleMessage { get; set; }

        /// <summary>
        /// Gets or sets the value of the BIN file configuration.
        /// </summary>
        [XmlElement("binFileName")]
        public string BinFileName { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the corsAllowedOrigins configuration.
        /// </summary>
        [XmlElement("corsAllowedOrigins")]
        public string CorsAllowedOrigins { get; set; }

        [XmlElement("defaultRebootTime")]
        public string DefaultRebootTime { get; set; }

        [XmlElement("enhancedLaneStatus")]
        public string EnhancedLaneStatus { get; set; }

        [XmlElement("quickChip")]
        public string QuickChip { get; set; }

        [XmlElement("quickChipDataLifetime")]
        public string QuickChipDataLifetime { get; set; }

        [XmlElement("countryCode")]
        public string CountryCode { get; set; }

        [XmlElement("returnResponseBeforeCardRemoval")]
        public string ReturnResponseBeforeCardRemoval { get; set; }

        /// <summary>
        /// With no XmlElement attribute, the default serialisation name "Language" is used. That
        /// differs from the camel-case names of the other elements.
        /// </summary>
        public string Language { get; set; }

        [XmlElement("expressRequestTimeOut")]
        public string ExpressRequestTimeOut { get; set; }

        [XmlElement("checkForPreReadId")]
        public string CheckForPreReadId { get; set; }
    }
}
