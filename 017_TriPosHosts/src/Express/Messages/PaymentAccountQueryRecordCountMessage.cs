/*
 * Request type with the PaymentAccountQueryRecordCount root; its namespace lacks the word
 * transaction, so ToString removes single-digit IntegrationType elements from the output.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountQueryRecordCount", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountQueryRecordCountMessage : Message
    {
        public PaymentAccountQueryRecordCountMessage() : base("https://services.elementexpress.com") { }
        public PaymentAccountQueryRecordCountMessage(Credentials credentials, Application application) : base(credentials, application, "https://services.elementexpress.com") { }
    }
}
