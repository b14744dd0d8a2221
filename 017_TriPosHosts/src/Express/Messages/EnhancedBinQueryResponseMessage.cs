/*
 * Binds the EnhancedBINQueryResponse XML root element to an empty Message subclass; its one
 * constructor passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "EnhancedBINQueryResponse", Namespace = "https://transaction.elementexpress.com")]
    public class EnhancedBinQueryResponseMessage : Message
    {
        public EnhancedBinQueryResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
