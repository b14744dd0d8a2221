/*
 * Binds the CreditCardVoid XML root element to a member-less Message subclass; both constructors
 * pass the namespace string to the base, and one adds credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardVoid", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardVoidMessage : Message
    {
        public CreditCardVoidMessage() : base("https://transaction.elementexpress.com") { }

        public CreditCardVoidMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
