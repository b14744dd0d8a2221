/*
 * XML root for CheckSaleResponse. It has only the parameterless constructor that XmlSerializer
 * needs to deserialize it.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckSaleResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CheckSaleResponseMessage : Message
    {
        public CheckSaleResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
