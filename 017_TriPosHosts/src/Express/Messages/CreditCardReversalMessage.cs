/*
 * Binds the CreditCardReversal XML root element to a member-less Message subclass; both
 * constructors pass the namespace string to the base, and one adds credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardReversal", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardReversalMessage : Message
    {
        public CreditCardReversalMessage() : base("https://transaction.elementexpress.com") { }

        public CreditCardReversalMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
