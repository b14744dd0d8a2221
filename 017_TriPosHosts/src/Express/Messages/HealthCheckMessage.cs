/*
 * Binds the HealthCheck XML root element to a member-less Message subclass; both constructors pass
 * the namespace string to the base, and one adds credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "HealthCheck", Namespace = "https://transaction.elementexpress.com")]
    public class HealthCheckMessage : Message
    {
        public HealthCheckMessage() : base("https://transaction.elementexpress.com") { }

        public HealthCheckMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
