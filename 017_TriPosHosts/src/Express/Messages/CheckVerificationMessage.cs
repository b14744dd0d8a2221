/*
 * CheckVerification request as an XML root element; the attribute's namespace is the one both
 * constructors give the base Message.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckVerification", Namespace = "https://transaction.elementexpress.com")]
    public class CheckVerificationMessage : Message
    {
        public CheckVerificationMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// Forwards credentials and application, along with that namespace, to the base
        /// constructor.
        /// </summary>
        public CheckVerificationMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
