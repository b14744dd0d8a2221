/*
 * Response for the PaymentAccountQueryResponse root, whose Items element MessageFromXml
 * deserializes into Response.QueryData.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountQueryResponse", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountQueryResponseMessage : Message
    {
        public PaymentAccountQueryResponseMessage() : base("https://services.elementexpress.com") { }
    }
}
