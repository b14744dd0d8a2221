/*
 * Binds the CreditCardCredit XML root element to a Message subclass that also implements
 * ITokenTransactionMessage; both constructors pass the namespace string to the base, and one adds
 * credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardCredit", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardCreditMessage : Message, ITokenTransactionMessage
    {
        public CreditCardCreditMessage() : base("https://transaction.elementexpress.com") { }

        public CreditCardCreditMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
