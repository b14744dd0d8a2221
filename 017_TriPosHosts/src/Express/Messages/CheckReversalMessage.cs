/*
 * CheckReversal request serialized as an XML root element whose namespace equals the string both
 * constructors hand to Message.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckReversal", Namespace = "https://transaction.elementexpress.com")]
    public class CheckReversalMessage : Message
    {
        public CheckReversalMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// The parameterless constructor is for XmlSerializer; this one adds credentials and
        /// application.
        /// </summary>
        public CheckReversalMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
