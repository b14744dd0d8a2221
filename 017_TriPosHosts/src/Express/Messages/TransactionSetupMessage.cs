/*
 * Request type with the TransactionSetup root; its namespace contains the word transaction, so
 * IntegrationType elements survive ToString.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TransactionSetup", Namespace = "https://transaction.elementexpress.com")]
    public class TransactionSetupMessage : Message
    {
        public TransactionSetupMessage() : base("https://transaction.elementexpress.com") { }
        public TransactionSetupMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
