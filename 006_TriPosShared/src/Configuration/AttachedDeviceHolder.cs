using System.Collections.Generic;
using System.Xml.Serialization;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// Holder of devices that can be attached
    /// </summary>
    public class AttachedDeviceHolder
    {
        /// <summary>
        /// Each device element becomes one entry.
        /// </summary>
        [XmlElement("device")]
        public List<string> Devices { get; set; }

    }
}
