/*
 * Request type with the TokenCreate root; its namespace lacks the word transaction, so ToString
 * strips single-digit IntegrationType elements.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TokenCreate", Namespace = "https://services.elementexpress.com")]
    public class TokenCreateMessage : Message
    {
        public TokenCreateMessage() : base("https://services.elementexpress.com") { }
        public TokenCreateMessage(Credentials credentials, Application application) : base(credentials, application, "https://services.elementexpress.com") { }
    }
}
