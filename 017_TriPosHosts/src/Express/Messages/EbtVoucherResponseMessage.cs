/*
 * Host reply to an EBT voucher request, read by XML serialization under this root element and
 * namespace.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "EBTVoucherResponse", Namespace = "https://transaction.elementexpress.com")]
    public class EbtVoucherResponseMessage : Message
    {
        public EbtVoucherResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
