/*
 * Describes one lane as read from XML: its id and description as attributes, and its host, PIN
 * pad, transaction and store settings as child elements.
 */
using System.Xml.Serialization;
using TriPos.Shared.Extensions;
using TriPos.Shared.Utilities;

namespace TriPos.Shared.Configuration
{
    public class LaneConfig : IConfigSection
    {
        /// <summary>
        /// The constructor fills all four child sections, so a lane missing those elements still
        /// has non-null sections after deserialization.
        /// </summary>
        public LaneConfig()
        {
            Host = new HostConfig();
            PinPad = new PinPadConfig();
            Transaction = new TransactionConfig(); 
            Store = new LaneStoreConfig();
        }

       [XmlAttribute("description")]
       public string Description { get; set; }

       [XmlElement("host")]
       public HostConfig Host { get; set; }

       [XmlAttribute("laneId")]
       public int LaneId { get; set; }

       [XmlElement("pinpad")]
       public PinPadConfig PinPad { get; set; }

       [XmlElement("transaction")]
       public TransactionConfig Transaction { get; set; }

        [XmlElement("store")]
        public LaneStoreConfig Store { get; set; }
    }
}
