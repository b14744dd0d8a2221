/*
 * Binds the CreditCardBalanceInquiryResponse XML root element to an empty Message subclass; its
 * one constructor passes the namespace string to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardBalanceInquiryResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardBalanceInquiryResponseMessage : Message
    {
        public CreditCardBalanceInquiryResponseMessage() : base("https://transaction.elementexpress.com") { }
    }
}
