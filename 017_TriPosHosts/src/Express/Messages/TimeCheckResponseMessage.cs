/*
 * Response type for the TimeCheckResponse root; its constructor sets Namespace to match its
 * XmlRoot.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TimeCheckResponse", Namespace = "https://transaction.elementexpress.com")]
    public class TimeCheckResponseMessage : Message
    {
        public TimeCheckResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
