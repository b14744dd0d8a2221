/*
 * Request type with the PaymentAccountAutoUpdate root; both constructors pass the XmlRoot
 * namespace, and the second also sets credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountAutoUpdate", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountAutoUpdateMessage : Message
    {
        public PaymentAccountAutoUpdateMessage() : base("https://services.elementexpress.com") { }
        public PaymentAccountAutoUpdateMessage(Credentials credentials, Application application) : base(credentials, application, "https://services.elementexpress.com") { }
    }
}
