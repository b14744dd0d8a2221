/*
 * XML root for BatchItemQueryResponse. Its lone parameterless constructor is the form
 * XmlSerializer requires to build it on read.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "BatchItemQueryResponse", Namespace = "https://transaction.elementexpress.com")]
    public class BatchItemQueryResponseMessage : Message
    {
        public BatchItemQueryResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
