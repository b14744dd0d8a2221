/*
 * Binds the CreditCardReversalResponse XML root element to an empty Message subclass; its one
 * constructor passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardReversalResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardReversalResponseMessage : Message
    {
        public CreditCardReversalResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
