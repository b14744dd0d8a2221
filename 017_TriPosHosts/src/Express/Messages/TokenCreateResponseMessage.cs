/*
 * Response type for the TokenCreateResponse root; its constructor sets Namespace to match its
 * XmlRoot.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TokenCreateResponse", Namespace = "https://services.elementexpress.com")]
    public class TokenCreateResponseMessage : Message
    {
        public TokenCreateResponseMessage() : base("https://services.elementexpress.com") { }
    }
}
