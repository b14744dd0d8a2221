/*
 * Maps a CreditCardAuthorization request to its XML root element. It also implements
 * ITokenTransactionMessage, while declaring no members of its own.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardAuthorization", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardAuthorizationMessage : Message, ITokenTransactionMessage
    {
        public CreditCardAuthorizationMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// Credentials and application reach the base constructor with the shared namespace.
        /// </summary>
        public CreditCardAuthorizationMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
