/*
 * CheckSale request mapped to its XML root element, with the same namespace in the attribute and
 * in both base constructor calls.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckSale", Namespace = "https://transaction.elementexpress.com")]
    public class CheckSaleMessage : Message
    {
        public CheckSaleMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// Credentials and application are passed through to the base constructor.
        /// </summary>
        public CheckSaleMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
