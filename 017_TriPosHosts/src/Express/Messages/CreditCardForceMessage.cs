/*
 * Binds the CreditCardForce XML root element to a member-less Message subclass; both constructors
 * pass the namespace string to the base, and one adds credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardForce", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardForceMessage : Message
    {
        public CreditCardForceMessage() : base("https://transaction.elementexpress.com") { }

        public CreditCardForceMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
