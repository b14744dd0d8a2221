/*
 * Binds the EnhancedBINQuery XML root element to a member-less Message subclass; both constructors
 * pass the namespace string to the base, and one adds credentials and application.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "EnhancedBINQuery", Namespace = "https://transaction.elementexpress.com")]
    public class EnhancedBinQueryMessage : Message
    {
        public EnhancedBinQueryMessage() : base("https://transaction.elementexpress.com") { }

        public EnhancedBinQueryMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
