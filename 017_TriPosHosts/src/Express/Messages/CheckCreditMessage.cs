/*
 * CheckCredit request as an XML root element, with the namespace in the attribute matching the one
 * both constructors pass on.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckCredit", Namespace = "https://transaction.elementexpress.com")]
    public class CheckCreditMessage : Message
    {
        public CheckCreditMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// Credentials and application are handed to the base Message constructor.
        /// </summary>
        public CheckCreditMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
