using System.Xml.Serialization;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Culture for formatting receiptdata
    /// </summary>
    public enum Culture
    {
        /// <summary>
        /// American receipt format
        /// </summary>
        [XmlIgnore]
        EnUS,
        /// <summary>
        /// Canadian receipt format
        /// </summary>
        [XmlIgnore]
        EnCA,
        /// <summary>
        /// Canadian French receipt format
        /// </summary>
        [XmlIgnore]
        FrCA
    }

}
