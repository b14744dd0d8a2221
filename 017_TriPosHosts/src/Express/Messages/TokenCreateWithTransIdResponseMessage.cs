/*
 * Response type for the TokenCreateWithTransIDResponse root; its constructor sets Namespace to
 * match its XmlRoot attribute.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TokenCreateWithTransIDResponse", Namespace = "https://services.elementexpress.com")]
    public class TokenCreateWithTransIdResponseMessage : Message
    {
        public TokenCreateWithTransIdResponseMessage() : base("https://services.elementexpress.com") { }
    }
}
