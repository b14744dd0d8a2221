/*
 * Binds the DebitCardSaleResponse XML root element to an empty Message subclass; its one
 * constructor passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "DebitCardSaleResponse", Namespace = "https://transaction.elementexpress.com")]
    public class DebitCardSaleResponseMessage : Message
    {
        public DebitCardSaleResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
