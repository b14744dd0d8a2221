/*
 * Binds the GiftCardSaleResponse XML root element to a member-less Message subclass; like the
 * request type it has both constructors, and each passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "GiftCardSaleResponse", Namespace = "https://transaction.elementexpress.com")]
    public class GiftCardSaleResponseMessage : Message
    {
        public GiftCardSaleResponseMessage() : base("https://transaction.elementexpress.com") { }

        public GiftCardSaleResponseMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
