/*
 * BINQuery request bound to its XML root element; the element name uses upper-case BIN, while the
 * class uses Bin.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "BINQuery", Namespace = "https://transaction.elementexpress.com")]
    public class BinQueryMessage : Message
    {
        public BinQueryMessage()
            : base("https://transaction.elementexpress.com")
        {
        }

        /// <summary>
        /// Forwards credentials and application to the base constructor.
        /// </summary>
        public BinQueryMessage(Credentials credentials, Application application)
            : base(credentials, application, "https://transaction.elementexpress.com")
        {
        }
    }
}
