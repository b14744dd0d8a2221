/*
 * Groups the host, PIN pad, transaction and store settings for one lane, identified by the laneId
 * and description XML attributes.
 */
using System.Xml.Serialization;

namespace TriPos.Shared.Configuration
{
    public class LaneConfig :  IConfigSection
    {
        /// <summary>
        /// Every section is created up front so it stays non-null when the XML omits its element,
        /// because XmlSerializer only replaces properties whose elements are present.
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
