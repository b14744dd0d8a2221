/*
 * Request type with the PaymentAccountCreateWithTransID root; both constructors pass the XmlRoot
 * namespace, and the second also sets credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountCreateWithTransID", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountCreateWithTransIdMessage : Message
    {
        public PaymentAccountCreateWithTransIdMessage() : base("https://services.elementexpress.com") { }
        public PaymentAccountCreateWithTransIdMessage(Credentials credentials, Application application) : base(credentials, application, "https://services.elementexpress.com") { }
    }
}
