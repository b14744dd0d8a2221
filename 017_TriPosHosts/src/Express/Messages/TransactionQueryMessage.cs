/*
 * Request type with the TransactionQuery root; its namespace lacks the word transaction, so
 * ToString strips single-digit IntegrationType elements.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TransactionQuery", Namespace = "https://reporting.elementexpress.com")]
    public class TransactionQueryMessage : Message
    {
        public TransactionQueryMessage() : base("https://reporting.elementexpress.com") { }
        public TransactionQueryMessage(Credentials credentials, Application application) : base(credentials, application, "https://reporting.elementexpress.com") { }
    }
}
