/*
 * Binds the CreditCardSaleResponse XML root element to an empty Message subclass; its one
 * constructor passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardSaleResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardSaleResponseMessage : Message
    {
        public CreditCardSaleResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
