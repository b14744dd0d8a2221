/*
 * CreditCardAdjustment request mapped to its XML root element, with the namespace in the attribute
 * identical to the one both constructors pass on.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardAdjustment", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardAdjustmentMessage : Message
    {
        public CreditCardAdjustmentMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// This overload also forwards credentials and application to the base Message.
        /// </summary>
        public CreditCardAdjustmentMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
