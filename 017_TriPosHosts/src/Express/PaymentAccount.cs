/*
 * Describes a stored payment account for XML serialization: its ID, reference number, type, brand
 * and setup ID, plus two PASS updater settings. Each of the three enum fields is a nullable
 * property hidden from XmlSerializer and paired with an int proxy. The proxy uses int.MinValue for
 * null, so unset values produce no element.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    #pragma warning disable 1591
    public class PaymentAccount
    {
        /// <summary>
        /// Proxy that writes PassUpdaterBatchStatus under the PASSUpdaterBatchStatus element, whose
        /// upper-case spelling differs from the property names.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "PASSUpdaterBatchStatus")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntPassUpdaterBatchStatus
        {
            get
            {
                return PassUpdaterBatchStatus.HasValue ? (int) PassUpdaterBatchStatus.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    PassUpdaterBatchStatus = null;
                }
                else
                {
                    // Any non-sentinel integer read from the XML is cast to
                    // PaymentAccountPassUpdaterBatchStatus without range checking.
                    PassUpdaterBatchStatus = (PaymentAccountPassUpdaterBatchStatus) value;
                }
            }
        }

        /// <summary>
        /// XmlIgnore keeps the serializer off this typed property, so its XmlElement attribute does
        /// not create a second element; the int proxy is the one that maps PASSUpdaterBatchStatus.
        /// </summary>
        [XmlIgnore]
        [XmlElement(ElementName = "PASSUpdaterBatchStatus")]
        public PaymentAccountPassUpdaterBatchStatus? PassUpdaterBatchStatus { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "PASSUpdaterOption")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntPassUpdaterOption
        {
            get
            {
                return PassUpdaterOption.HasValue ? (int) PassUpdaterOption.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    PassUpdaterOption = null;
                }
                else
                {
                    PassUpdaterOption = (PaymentAccountPassUpdaterOption) value;
                }
            }
        }

        /// <summary>
        /// Same XmlIgnore and XmlElement pairing as the batch status; only the proxy above reaches
        /// the XML.
        /// </summary>
        [XmlIgnore]
        [XmlElement(ElementName = "PASSUpdaterOption")]
        public PaymentAccountPassUpdaterOption? PassUpdaterOption { get; set; }

        [XmlElement(ElementName = "PaymentAccountID")]
        public string PaymentAccountId { get; set; }

        public string PaymentAccountReferenceNumber { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "PaymentAccountType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntPaymentAccountType
        {
            get
            {
                return PaymentAccountType.HasValue ? (int)PaymentAccountType.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    PaymentAccountType = null;
                }
                else
                {
                    // The property shares its enum's name; in the cast the name binds as the type.
                    PaymentAccountType = (PaymentAccountType) value;
                }
            }
        }

        [XmlIgnore]
        public PaymentAccountType? PaymentAccountType { get; set; }

        [XmlElement(ElementName = "PaymentBrand")]
        public string PaymentBrand { get; set; }

        [XmlElement(ElementName = "TransactionSetupID")]
        public string TransactionSetupId { get; set; }
    }
    #pragma warning restore 1591
}
