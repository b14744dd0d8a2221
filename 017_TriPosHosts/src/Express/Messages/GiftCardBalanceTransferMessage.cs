/*
 * Binds the GiftCardBalanceTransfer XML root element to a member-less Message subclass; both
 * constructors pass the namespace string to the base, and one adds credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "GiftCardBalanceTransfer", Namespace = "https://transaction.elementexpress.com")]
    public class GiftCardBalanceTransferMessage : Message
    {
        public GiftCardBalanceTransferMessage() : base("https://transaction.elementexpress.com") { }

        public GiftCardBalanceTransferMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
