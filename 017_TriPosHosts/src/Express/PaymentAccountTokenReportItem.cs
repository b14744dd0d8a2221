using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Represents a data item that a payment account token query/report might contain
    /// </summary>
    [XmlRoot(ElementName = "I", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountTokenReportItem : QueryDataItem
    {
        /// <summary>
        /// Gets or sets the report number.
        /// </summary>
        /// <value>
        /// The report number.
        /// </value>
        public string R { get; set; }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>
        /// The token.
        /// </value>
        public string T { get; set; }
    }
}
