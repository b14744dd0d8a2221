/*
 * CheckReversalResponse XML root. XmlSerializer builds it through the single parameterless
 * constructor, which passes just the namespace to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckReversalResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CheckReversalResponseMessage : Message
    {
        public CheckReversalResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
