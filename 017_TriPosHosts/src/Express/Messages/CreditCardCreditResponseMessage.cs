/*
 * Binds the CreditCardCreditResponse XML root element to an empty Message subclass; its one
 * constructor passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardCreditResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardCreditResponseMessage : Message
    {
        public CreditCardCreditResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
