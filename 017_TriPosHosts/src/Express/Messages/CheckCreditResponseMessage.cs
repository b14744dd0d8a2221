/*
 * XML root for CheckCreditResponse. Deserialization through XmlSerializer relies on its one public
 * parameterless constructor.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckCreditResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CheckCreditResponseMessage : Message
    {
        public CheckCreditResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
