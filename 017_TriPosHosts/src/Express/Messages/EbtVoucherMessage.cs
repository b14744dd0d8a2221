using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    /// <summary>
    /// A manual EBT voucher: the card, the transaction amount and approval number, and the EBT
    /// type and voucher number in Transaction. Element name and namespace must match the host
    /// schema.
    /// </summary>
    [XmlRoot(ElementName = "EBTVoucher", Namespace = "https://transaction.elementexpress.com")]
    public class EbtVoucherMessage : Message
    {
        /// <summary>
        /// XmlSerializer needs this constructor. Keep the namespace equal to XmlRoot's.
        /// </summary>
        public EbtVoucherMessage() : base("https://transaction.elementexpress.com") { }

        public EbtVoucherMessage(Credentials credentials, Application application) : base(credentials, application, "https://transaction.elementexpress.com") { }
    }
}
