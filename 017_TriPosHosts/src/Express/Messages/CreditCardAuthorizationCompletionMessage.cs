/*
 * CreditCardAuthorizationCompletion request bound to its XML root element, using one namespace
 * string in the attribute and in both calls to the base Message constructor.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardAuthorizationCompletion", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardAuthorizationCompletionMessage : Message
    {
        public CreditCardAuthorizationCompletionMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// Credentials and application are forwarded to the base along with that namespace.
        /// </summary>
        public CreditCardAuthorizationCompletionMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
