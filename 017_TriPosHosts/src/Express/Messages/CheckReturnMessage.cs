/*
 * CheckReturn request bound to its XML root element, using one namespace string for the attribute
 * and for the base calls.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckReturn", Namespace = "https://transaction.elementexpress.com")]
    public class CheckReturnMessage : Message
    {
        public CheckReturnMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// This overload also gives credentials and application to the base.
        /// </summary>
        public CheckReturnMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
