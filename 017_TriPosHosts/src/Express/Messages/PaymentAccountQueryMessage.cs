/*
 * Request type with the PaymentAccountQuery root; both constructors pass the XmlRoot namespace,
 * and the second also sets credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountQuery", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountQueryMessage : Message
    {
        public PaymentAccountQueryMessage() : base("https://services.elementexpress.com") { }
        public PaymentAccountQueryMessage(Credentials credentials, Application application) : base(credentials, application, "https://services.elementexpress.com") { }
    }
}
