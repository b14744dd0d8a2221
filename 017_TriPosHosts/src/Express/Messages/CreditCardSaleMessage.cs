/*
 * Binds the CreditCardSale XML root element to a Message subclass that also implements
 * ITokenTransactionMessage; both constructors pass the namespace string to the base, and one adds
 * credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardSale", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardSaleMessage : Message, ITokenTransactionMessage
    {
        public CreditCardSaleMessage() : base("https://transaction.elementexpress.com") { }

        public CreditCardSaleMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
