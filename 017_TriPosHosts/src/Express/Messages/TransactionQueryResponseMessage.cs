/*
 * Response for the TransactionQueryResponse root, whose Items element MessageFromXml deserializes
 * into Response.ReportingData.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "TransactionQueryResponse", Namespace = "https://reporting.elementexpress.com")]
    public class TransactionQueryResponseMessage : Message
    {
        public TransactionQueryResponseMessage() : base("https://reporting.elementexpress.com") { }
    }
}
