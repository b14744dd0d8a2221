/*
 * Binds the CreditCardBalanceInquiry XML root element to a member-less Message subclass; both
 * constructors pass the namespace string to the base, and one also passes credentials and
 * application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardBalanceInquiry", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardBalanceInquiryMessage : Message
    {
        public CreditCardBalanceInquiryMessage() : base("https://transaction.elementexpress.com") { }

        public CreditCardBalanceInquiryMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
