/*
 * Response type with a Response root; its namespace contains the word transaction, so serializing
 * keeps IntegrationType elements.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "Response", Namespace = "https://transaction.elementexpress.com")]
    public class ResponseMessage : Message
    {
        public ResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
