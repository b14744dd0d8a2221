/*
 * Binds the CreditCardReturn XML root element to a member-less Message subclass; both constructors
 * pass the namespace string to the base, and one adds credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardReturn", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardReturnMessage : Message
    {
        public CreditCardReturnMessage() : base("https://transaction.elementexpress.com") { }

        public CreditCardReturnMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
