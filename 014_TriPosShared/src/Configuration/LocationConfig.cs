using System.Xml.Serialization;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// For use with AppSetting.xml, only contains configuration the is unique per pinpad.
    /// </summary>
    public class LocationConfig : IConfigSection
    {
        /// <summary>
        /// Only lane settings are held here; the other sections live in the master file.
        /// </summary>
        [XmlElement("laneConfigs")]
        public LaneHolder LaneConfigs { get; set; }
    }
}
