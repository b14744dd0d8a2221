using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Represents a collection of query response data items for payment account queries.
    /// </summary>
    [XmlRoot(ElementName = "Items", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountQueryItems
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        [XmlElement("Item")]
        public PaymentAccountQueryItem[] Items { get; set; }
    }
}
