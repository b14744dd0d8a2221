/*
 * XML root type for a BatchCloseResponse. It has only a parameterless constructor, which
 * XmlSerializer needs in order to deserialize it.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "BatchCloseResponse", Namespace = "https://transaction.elementexpress.com")]
    public class BatchCloseResponseMessage : Message
    {
        public BatchCloseResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
