/*
 * XML root for CreditCardAuthorizationResponse. It has only the parameterless constructor that
 * XmlSerializer requires to deserialize a reply.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardAuthorizationResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardAuthorizationResponseMessage : Message
    {
        public CreditCardAuthorizationResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
