/*
 * Binds the GiftCardBalanceInquiryResponse XML root element to a member-less Message subclass;
 * like the request type it has both constructors, and each passes the namespace string to the
 * base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "GiftCardBalanceInquiryResponse", Namespace = "https://transaction.elementexpress.com")]
    public class GiftCardBalanceInquiryResponseMessage : Message
    {
        public GiftCardBalanceInquiryResponseMessage() : base("https://transaction.elementexpress.com") { }

        public GiftCardBalanceInquiryResponseMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
