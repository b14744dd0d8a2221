/*
 * XML root BINQueryResponse, spelled upper-case unlike the class. It has only the parameterless
 * constructor that XmlSerializer needs.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "BINQueryResponse", Namespace = "https://transaction.elementexpress.com")]
    public class BinQueryResponseMessage : Message
    {
        public BinQueryResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
