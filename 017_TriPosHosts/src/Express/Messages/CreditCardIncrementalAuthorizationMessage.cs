/*
 * Binds the CreditCardIncrementalAuthorization XML root element to a member-less Message subclass;
 * both constructors pass the namespace string to the base, and one also passes credentials and
 * application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardIncrementalAuthorization", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardIncrementalAuthorizationMessage : Message
    {
        public CreditCardIncrementalAuthorizationMessage() : base("https://transaction.elementexpress.com") { }

        public CreditCardIncrementalAuthorizationMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
