/*
 * Request type with the PaymentAccountCreate root; its namespace lacks the word transaction, so
 * ToString strips single-digit IntegrationType elements.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountCreate", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountCreateMessage : Message
    {
        public PaymentAccountCreateMessage() : base("https://services.elementexpress.com") { }
        public PaymentAccountCreateMessage(Credentials credentials, Application application) : base(credentials, application, "https://services.elementexpress.com") { }
    }
}
