/*
 * XML root for CreditCardAdjustmentResponse. XmlSerializer creates it through the lone
 * parameterless constructor, which passes only the namespace to the base.
 */
using System.Xml.Serialization;

namespace TriPos.Hosts.Express.Messages
{
    [XmlRoot(ElementName = "CreditCardAdjustmentResponse", Namespace = "https://transaction.elementexpress.com")]
    public class CreditCardAdjustmentResponseMessage : Message
    {
        public CreditCardAdjustmentResponseMessage()
            : base("https://transaction.elementexpress.com")
        {
        }
    }
}
