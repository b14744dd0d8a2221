/*
 * XML root for BatchTotalsQueryResponse. It holds only the parameterless constructor, which
 * XmlSerializer calls when reading a reply.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "BatchTotalsQueryResponse", Namespace = "https://transaction.elementexpress.com")]
    public class BatchTotalsQueryResponseMessage : Message
    {
        public BatchTotalsQueryResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
