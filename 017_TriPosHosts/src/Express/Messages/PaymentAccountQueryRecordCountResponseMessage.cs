/*
 * Response for the PaymentAccountQueryRecordCountResponse root; MessageFromXml turns its Results
 * element into a one-item Response.QueryData array.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountQueryRecordCountResponse", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountQueryRecordCountResponseMessage : Message
    {
        public PaymentAccountQueryRecordCountResponseMessage() : base("https://services.elementexpress.com") { }
    }
}
