/*
 * XML root CreditCardAVSOnlyResponse, with AVS in capitals unlike the class name. It holds only
 * the parameterless constructor XmlSerializer needs.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardAVSOnlyResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardAvsOnlyResponseMessage : Message
    {
        public CreditCardAvsOnlyResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
