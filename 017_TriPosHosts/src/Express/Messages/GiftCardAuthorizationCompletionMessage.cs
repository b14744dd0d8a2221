/*
 * Binds the GiftCardAuthorizationCompletion XML root element to a member-less Message subclass;
 * both constructors pass the namespace string to the base, and one adds credentials and
 * application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "GiftCardAuthorizationCompletion", Namespace = "https://transaction.elementexpress.com")]
    public class GiftCardAuthorizationCompletionMessage : Message
    {
        public GiftCardAuthorizationCompletionMessage() : base("https://transaction.elementexpress.com") { }

        public GiftCardAuthorizationCompletionMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
