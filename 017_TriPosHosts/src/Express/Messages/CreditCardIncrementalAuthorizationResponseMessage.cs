/*
 * Binds the CreditCardIncrementalAuthorizationResponse XML root element to an empty Message
 * subclass; its one constructor passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardIncrementalAuthorizationResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardIncrementalAuthorizationResponseMessage : Message
    {
        public CreditCardIncrementalAuthorizationResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
