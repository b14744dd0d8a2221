using System.ComponentModel;
using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Represents a data item that can be found in a payment account query response
    /// </summary>
    [XmlRoot(ElementName = "Item", Namespace = "https://services.elementexpress.com")]
    public class PaymentAccountQueryItem : QueryDataItem
    {
        /// <summary>
        /// Gets or sets the expiration month.
        /// </summary>
        /// <value>
        /// The expiration month.
        /// </value>
        public string ExpirationMonth { get; set; }

        /// <summary>
        /// Gets or sets the expiration year.
        /// </summary>
        /// <value>
        /// The expiration year.
        /// </value>
        public string ExpirationYear { get; set; }

        /// <summary>
        /// Gets or sets the PASS updater batch status.
        /// </summary>
        /// <value>
        /// The PASS updater batch status.
        /// </value>
        [XmlIgnore]
        [XmlElement(ElementName = "PASSUpdaterBatchStatus")]
        public PaymentAccountPassUpdaterBatchStatus? PassUpdaterBatchStatus { get; set; }

        /// <summary>
        /// Gets or sets the PASS updater status.
        /// </summary>
        /// <value>
        /// The PASS updater status.
        /// </value>
        [XmlIgnore]
        [XmlElement(ElementName = "PASSUpdaterStatus")]
        public PaymentAccountPassUpdaterStatus? PassUpdaterStatus { get; set; }
        
        /// <summary>
        /// Gets or sets the payment account identifier.
        /// </summary>
        /// <value>
        /// The payment account identifier.
        /// </value>
        [XmlElement(ElementName = "PaymentAccountID")]
        public string PaymentAccountId { get; set; }

        /// <summary>
        /// Gets or sets the payment account reference number.
        /// </summary>
        /// <value>
        /// The payment account reference number.
        /// </value>
        public string PaymentAccountReferenceNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the payment account.
        /// </summary>
        /// <value>
        /// The type of the payment account.
        /// </value>
        [XmlIgnore]
        public PaymentAccountType? PaymentAccountType { get; set; }

        /// <summary>
        /// Gets or sets the payment brand.
        /// </summary>
        /// <value>
        /// The payment brand.
        /// </value>
        public string PaymentBrand { get; set; }

        /// <summary>
        /// Gets or sets the truncated card number.
        /// </summary>
        /// <value>
        /// The truncated card number.
        /// </value>
        public string TruncatedCardNumber { get; set; }

        /// <summary>
        /// Gets or sets the express enum int pass updater batch status.
        /// </summary>
        /// <value>
        /// The express enum int pass updater batch status.
        /// </value>
        [XmlElement(ElementName = "PASSUpdaterBatchStatus")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntPassUpdaterBatchStatus
        {
            // Wire form of PassUpdaterBatchStatus. int.MinValue stands for null, and
            // [DefaultValue] then drops the element on write.
            get
            {
                if (PassUpdaterBatchStatus.HasValue)
                {
                    return (int) this.PassUpdaterBatchStatus.Value;
                }

                return int.MinValue;
            }

            set
            {
                // Reading int.MinValue restores null instead of producing an enum value.
                if (value == int.MinValue)
                {
                    PassUpdaterBatchStatus = null;
                }
                else
                {
                    // As in PaymentAccountParameters, this casts to
                    // PaymentAccountPassUpdaterBatchStatus. The two types must stay in step with
                    // what each XML element holds.
                    PassUpdaterBatchStatus = (PaymentAccountPassUpdaterBatchStatus) value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the express enum int pass updater status.
        /// </summary>
        /// <value>
        /// The express enum int pass updater status.
        /// </value>
        [XmlElement(ElementName = "PASSUpdaterStatus")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntPassUpdaterStatus
        {
            // Wire form of PassUpdaterStatus. int.MinValue means null and leaves the element out.
            get
            {
                if (PassUpdaterStatus.HasValue)
                {
                    return (int) this.PassUpdaterStatus.Value;
                }

                return int.MinValue;
            }

            set
            {
                // Keeps the round trip exact: a null status goes out as int.MinValue and comes
                // back as null.
                if (value == int.MinValue)
                {
                    PassUpdaterStatus = null;
                }
                else
                {
                    PassUpdaterStatus = (PaymentAccountPassUpdaterStatus) value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the express enum int payment account type.
        /// </summary>
        /// <value>
        /// The express enum int payment account type.
        /// </value>
        [XmlElement(ElementName = "PaymentAccountType")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntPaymentAccountType
        {
            // Wire form of PaymentAccountType, with the same int.MinValue sentinel for null.
            get
            {
                if (PaymentAccountType.HasValue)
                {
                    return (int) this.PaymentAccountType.Value;
                }

                return int.MinValue;
            }

            set
            {
                if (value == int.MinValue)
                {
                    PaymentAccountType = null;
                }
                else
                {
                    // The cast accepts any int, including numbers with no named enum member.
                    PaymentAccountType = (PaymentAccountType) value;
                }
            }
        }
    }
}
