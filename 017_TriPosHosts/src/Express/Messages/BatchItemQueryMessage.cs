/*
 * Maps a BatchItemQuery request onto its XML root element, in the namespace that both constructors
 * also pass to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "BatchItemQuery", Namespace = "https://transaction.elementexpress.com")]
    public class BatchItemQueryMessage : Message
    {
        public BatchItemQueryMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// Credentials and application are forwarded to the base Message constructor.
        /// </summary>
        public BatchItemQueryMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
