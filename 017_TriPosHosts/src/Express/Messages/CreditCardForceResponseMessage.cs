/*
 * Binds the CreditCardForceResponse XML root element to an empty Message subclass; its one
 * constructor passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardForceResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardForceResponseMessage : Message
    {
        public CreditCardForceResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
