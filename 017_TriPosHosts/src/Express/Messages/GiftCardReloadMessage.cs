/*
 * Binds the GiftCardReload XML root element to a member-less Message subclass; both constructors
 * pass the namespace string to the base, and one adds credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "GiftCardReload", Namespace = "https://transaction.elementexpress.com")]
    public class GiftCardReloadMessage : Message
    {
        public GiftCardReloadMessage() : base("https://transaction.elementexpress.com") { }

        public GiftCardReloadMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
