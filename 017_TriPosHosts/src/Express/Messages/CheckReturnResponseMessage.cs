/*
 * XML root for CheckReturnResponse. It has just the parameterless constructor, which XmlSerializer
 * requires to create instances.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CheckReturnResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CheckReturnResponseMessage : Message
    {
        public CheckReturnResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
