/*
 * Response type for the TransactionSetupExpireResponse root; its constructor sets Namespace to
 * match its XmlRoot attribute.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TransactionSetupExpireResponse", Namespace = "https://transaction.elementexpress.com")]
    public class TransactionSetupExpireResponseMessage : Message
    {
        public TransactionSetupExpireResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
