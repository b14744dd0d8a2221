/*
 * Request type with the PaymentAccountUpdate root; its namespace lacks the word transaction, so
 * ToString strips single-digit IntegrationType elements.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountUpdate", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountUpdateMessage : Message
    {
        public PaymentAccountUpdateMessage() : base("https://services.elementexpress.com") { }
        public PaymentAccountUpdateMessage(Credentials credentials, Application application) : base(credentials, application, "https://services.elementexpress.com") { }
    }
}
