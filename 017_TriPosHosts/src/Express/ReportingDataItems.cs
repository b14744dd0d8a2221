using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Represents a collection of query/report data items for reporting queries/reports
    /// </summary>
    [XmlRoot(ElementName = "Items", Namespace = "https://reporting.elementexpress.com")]
    public class ReportingDataItems
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        [XmlElement("Item")]
        public ReportingDataItem[] Items { get; set; }
    }
}
