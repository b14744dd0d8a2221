/*
 * CheckVoidResponse XML root. Only a parameterless constructor exists, the form XmlSerializer uses
 * when reading it back.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckVoidResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CheckVoidResponseMessage : Message
    {
        public CheckVoidResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
