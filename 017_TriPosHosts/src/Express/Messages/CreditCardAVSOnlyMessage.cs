/*
 * CreditCardAVSOnly request as an XML root element; the class spells it Avs, while the element
 * name keeps AVS in capitals.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardAVSOnly", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardAvsOnlyMessage : Message
    {
        public CreditCardAvsOnlyMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// Credentials and application go to the base constructor with the shared namespace.
        /// </summary>
        public CreditCardAvsOnlyMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
