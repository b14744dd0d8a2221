/*
 * Binds the GiftCardReloadResponse XML root element to a member-less Message subclass; like the
 * request type it has both constructors, and each passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "GiftCardReloadResponse", Namespace = "https://transaction.elementexpress.com")]
    public class GiftCardReloadResponseMessage : Message
    {
        public GiftCardReloadResponseMessage() : base("https://transaction.elementexpress.com") { }

        public GiftCardReloadResponseMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
