/*
 * Request type with the TimeCheck root; its namespace contains the word transaction, so
 * IntegrationType elements survive ToString.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TimeCheck", Namespace = "https://transaction.elementexpress.com")]
    public class TimeCheckMessage : Message
    {
        public TimeCheckMessage() : base("https://transaction.elementexpress.com") { }
        public TimeCheckMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
