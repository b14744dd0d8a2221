/*
 * Request type with the PaymentAccountQueryTokenReport root; both constructors pass the XmlRoot
 * namespace, and the second also sets credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountQueryTokenReport", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountQueryTokenReportMessage : Message
    {
        public PaymentAccountQueryTokenReportMessage() : base("https://services.elementexpress.com") { }
        public PaymentAccountQueryTokenReportMessage(Credentials credentials, Application application) : base(credentials, application, "https://services.elementexpress.com") { }
    }
}
