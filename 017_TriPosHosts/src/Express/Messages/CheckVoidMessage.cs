/*
 * CheckVoid request bound to its XML root element, sharing one namespace string between the
 * attribute and the base calls.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckVoid", Namespace = "https://transaction.elementexpress.com")]
    public class CheckVoidMessage : Message
    {
        public CheckVoidMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// Hands credentials and application to the base Message constructor.
        /// </summary>
        public CheckVoidMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
