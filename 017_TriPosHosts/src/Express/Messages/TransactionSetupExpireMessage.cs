/*
 * Request type with the TransactionSetupExpire root; both constructors pass the XmlRoot namespace,
 * and the second also sets credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TransactionSetupExpire", Namespace = "https://transaction.elementexpress.com")]
    public class TransactionSetupExpireMessage : Message
    {
        public TransactionSetupExpireMessage() : base("https://transaction.elementexpress.com") { }
        public TransactionSetupExpireMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
