/*
 * Response type for the PaymentAccountAutoUpdateResponse root; its constructor sets Namespace to
 * match its XmlRoot attribute.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountAutoUpdateResponse", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountAutoUpdateResponseMessage : Message
    {
        public PaymentAccountAutoUpdateResponseMessage() : base("https://services.elementexpress.com") { }
    }
}
