/*
 * XML root for TransactionUpdateResponse. Its single parameterless constructor passes just the
 * namespace to the base, as XmlSerializer needs.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TransactionUpdateResponse", Namespace = "https://transaction.elementexpress.com")]
    public class TransactionUpdateResponseMessage : Message
    {
        public TransactionUpdateResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
