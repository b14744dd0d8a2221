/*
 * Binds the DebitCardReversalResponse XML root element to an empty Message subclass; its one
 * constructor passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "DebitCardReversalResponse", Namespace = "https://transaction.elementexpress.com")]
    public class DebitCardReversalResponseMessage : Message
    {
        public DebitCardReversalResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
