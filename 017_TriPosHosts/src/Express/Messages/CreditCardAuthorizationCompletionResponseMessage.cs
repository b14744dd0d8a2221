/*
 * XML root for CreditCardAuthorizationCompletionResponse. It keeps only the parameterless
 * constructor, which XmlSerializer needs and which passes just the namespace to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardAuthorizationCompletionResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardAuthorizationCompletionResponseMessage : Message
    {
        public CreditCardAuthorizationCompletionResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
