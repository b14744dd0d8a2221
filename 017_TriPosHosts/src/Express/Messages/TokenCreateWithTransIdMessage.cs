/*
 * Request type with the TokenCreateWithTransID root; both constructors pass the XmlRoot namespace,
 * and the second also sets credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TokenCreateWithTransID", Namespace = "https://services.elementexpress.com")]
    public class TokenCreateWithTransIdMessage : Message
    {
        public TokenCreateWithTransIdMessage() : base("https://services.elementexpress.com") { }
        public TokenCreateWithTransIdMessage(Credentials credentials, Application application) : base(credentials, application, "https://services.elementexpress.com") { }
    }
}
