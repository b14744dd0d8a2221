/*
 * Binds the GiftCardActivate XML root element to a member-less Message subclass; both constructors
 * pass the namespace string to the base, and one adds credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "GiftCardActivate", Namespace = "https://transaction.elementexpress.com")]
    public class GiftCardActivateMessage : Message
    {
        public GiftCardActivateMessage() : base("https://transaction.elementexpress.com") { }

        public GiftCardActivateMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
