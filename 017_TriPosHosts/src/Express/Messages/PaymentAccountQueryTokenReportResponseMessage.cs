/*
 * Response for the PaymentAccountQueryTokenReportResponse root; MessageFromXml deserializes its
 * Items element separately into Response.QueryData.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "PaymentAccountQueryTokenReportResponse", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountQueryTokenReportResponseMessage : Message
    {
        public PaymentAccountQueryTokenReportResponseMessage() : base("https://services.elementexpress.com") { }
    }
}
