/*
 * Request type with the PaymentAccountDelete root; its namespace lacks the word transaction, so
 * ToString strips single-digit IntegrationType elements.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountDelete", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountDeleteMessage : Message
    {
        public PaymentAccountDeleteMessage() : base("https://services.elementexpress.com") { }
        public PaymentAccountDeleteMessage(Credentials credentials, Application application) : base(credentials, application, "https://services.elementexpress.com") { }
    }
}
