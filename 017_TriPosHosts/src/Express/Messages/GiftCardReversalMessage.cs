/*
 * Binds the GiftCardReversal XML root element to a member-less Message subclass; both constructors
 * pass the namespace string to the base, and one adds credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "GiftCardReversal", Namespace = "https://transaction.elementexpress.com")]
    public class GiftCardReversalMessage : Message
    {
        public GiftCardReversalMessage() : base("https://transaction.elementexpress.com") { }

        public GiftCardReversalMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
