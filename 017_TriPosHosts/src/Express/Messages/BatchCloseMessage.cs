/*
 * Maps a BatchClose request to its XML root element, with a namespace matching the one given to
 * the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "BatchClose", Namespace = "https://transaction.elementexpress.com")]
    public class BatchCloseMessage : Message
    {
        public BatchCloseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// Credentials and application go straight to the base constructor.
        /// </summary>
        public BatchCloseMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
