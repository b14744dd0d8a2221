using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Represents a collection of query/report data items for payment account token query/report queries/reports
    /// </summary>
    [XmlRoot(ElementName = "Items", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountTokenReportItems
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        [XmlElement("I")]
        public PaymentAccountTokenReportItem[] Items { get; set; }
    }
}
