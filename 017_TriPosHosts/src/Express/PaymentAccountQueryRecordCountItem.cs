using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Represents the response data for a count query for payment accounts
    /// </summary>
    [XmlRoot(ElementName = "Results", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountQueryRecordCountItem : QueryDataItem
    {
        /// <summary>
        /// Gets or sets the page count.
        /// </summary>
        /// <value>
        /// The page count.
        /// </value>
        public int PageCount { get; set; }

        /// <summary>
        /// Gets or sets the record count.
        /// </summary>
        /// <value>
        /// The record count.
        /// </value>
        public int RecordCount { get; set; }
    }
}
