/*
 * Response type for the PaymentAccountCreateWithTransIDResponse root; its constructor sets
 * Namespace to the string in its XmlRoot attribute.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountCreateWithTransIDResponse", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountCreateWithTransIdResponseMessage : Message
    {
        public PaymentAccountCreateWithTransIdResponseMessage() : base("https://services.elementexpress.com") { }
    }
}
