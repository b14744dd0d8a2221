/*
 * Response type for the PaymentAccountCreateResponse root; its constructor sets Namespace to match
 * its XmlRoot attribute.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountCreateResponse", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountCreateResponseMessage : Message
    {
        public PaymentAccountCreateResponseMessage() : base("https://services.elementexpress.com") { }
    }
}
