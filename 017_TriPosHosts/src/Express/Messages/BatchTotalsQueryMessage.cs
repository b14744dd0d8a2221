/*
 * BatchTotalsQuery request as an XML root element, with its namespace repeated in the attribute
 * and in both base constructor calls.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "BatchTotalsQuery", Namespace = "https://transaction.elementexpress.com")]
    public class BatchTotalsQueryMessage : Message
    {
        public BatchTotalsQueryMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// The parameterless form serves XmlSerializer; this one also carries credentials and
        /// application to the base.
        /// </summary>
        public BatchTotalsQueryMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
