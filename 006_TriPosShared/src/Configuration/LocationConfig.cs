using System.Xml.Serialization;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    ///     This class represents the location configuration.
    /// </summary>
    public class LocationConfig : IConfigSection
    {
        /// <summary>
        ///     Gets or sets the lane configs.
        /// </summary>
        [XmlElement("laneConfigs")]
        public LaneHolder LaneConfigs { get; set; }
    }
}
