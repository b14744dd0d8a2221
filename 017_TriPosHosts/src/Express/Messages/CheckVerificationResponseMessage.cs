/*
 * XML root for CheckVerificationResponse. Its single parameterless constructor passes only the
 * namespace on and lets XmlSerializer create it.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckVerificationResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CheckVerificationResponseMessage : Message
    {
        public CheckVerificationResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
