using System;
using System.ComponentModel;
using System.Xml.Serialization;
using TriPos.Shared.Extensions;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Represents the paramters of a payment account query/report
    /// </summary>
    public class PaymentAccountParameters
    {
        /// <summary>
        /// Gets or sets the expiration month begin.
        /// </summary>
        /// <value>
        /// The expiration month begin.
        /// </value>
        public string ExpirationMonthBegin { get; set; }

        /// <summary>
        /// Gets or sets the expiration month end.
        /// </summary>
        /// <value>
        /// The expiration month end.
        /// </value>
        public string ExpirationMonthEnd { get; set; }

        /// <summary>
        /// Gets or sets the expiration year begin.
        /// </summary>
        /// <value>
        /// The expiration year begin.
        /// </value>
        public string ExpirationYearBegin { get; set; }

        /// <summary>
        /// Gets or sets the expiration year end.
        /// </summary>
        /// <value>
        /// The expiration year end.
        /// </value>
        public string ExpirationYearEnd { get; set; }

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
        /// Gets or sets the pass updater date time begin.
        /// </summary>
        /// <value>
        /// The pass updater date time begin.
        /// </value>
        [XmlElement(ElementName = "PASSUpdaterDateTimeBegin")]
        public string PassUpdaterDateTimeBegin { get; set; }

        /// <summary>
        /// Gets or sets the pass updater date time begin ex.
        /// </summary>
        /// <value>
        /// The pass updater date time begin ex.
        /// </value>
        [XmlIgnore]
        [XmlElement(ElementName = "PASSUpdaterDateTimeBeginEx")]
        public DateTime PassUpdaterDateTimeBeginEx
        {
            // Reads the text form kept in PassUpdaterDateTimeBegin. The serializer ignores this
            // property; only the string is written to XML.
            get
            {
                // Any parse failure returns the zero DateTime instead of throwing. This includes a
                // null or empty string, or text the format cannot read.
                try
                {
                    return DateTime.Parse(PassUpdaterDateTimeBegin, Extensions.DateTimeFormatInfo);
                }
                catch
                {
                }

                // new DateTime() is 0001-01-01 00:00:00. Callers cannot tell "not set" apart from
                // "unparsable".
                return new DateTime();
            }

            // Formats with the same DateTimeFormatInfo the getter parses with, so a value set here
            // reads back through the getter.
            set { PassUpdaterDateTimeBegin = value.ToString(Extensions.DateTimeFormatInfo); }
        }

        /// <summary>
        /// Gets or sets the pass updater date time end.
        /// </summary>
        /// <value>
        /// The pass updater date time end.
        /// </value>
        [XmlElement(ElementName = "PASSUpdaterDateTimeEnd")]
        public string PassUpdaterDateTimeEnd { get; set; }

        /// <summary>
        /// Gets or sets the pass updater date time end ex.
        /// </summary>
        /// <value>
        /// The pass updater date time end ex.
        /// </value>
        [XmlIgnore]
        [XmlElement(ElementName = "PASSUpdaterDateTimeEndEx")]
        public DateTime PassUpdaterDateTimeEndEx
        {
            // Same rules as PassUpdaterDateTimeBeginEx, applied to PassUpdaterDateTimeEnd.
            get
            {
                try
                {
                    return DateTime.Parse(PassUpdaterDateTimeEnd, Extensions.DateTimeFormatInfo);
                }
                catch
                {
                }

                // Falls back to the zero DateTime (0001-01-01) on any parse failure, including
                // null.
                return new DateTime();
            }

            // Uses the same format info as the getter so the string round-trips.
            set { PassUpdaterDateTimeEnd = value.ToString(Extensions.DateTimeFormatInfo); }
        }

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
        /// Gets or sets the transaction setup identifier.
        /// </summary>
        /// <value>
        /// The transaction setup identifier.
        /// </value>
        [XmlElement(ElementName = "TransactionSetupID")]
        public string TransactionSetupId { get; set; }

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
            // This int property, not the nullable enum, carries the PASSUpdaterBatchStatus
            // element. int.MinValue stands for "no value".
            get
            {
                if (PassUpdaterBatchStatus.HasValue)
                {
                    return (int) this.PassUpdaterBatchStatus.Value;
                }

                // Matches [DefaultValue(int.MinValue)], so XmlSerializer leaves the element out
                // when the status is null.
                return int.MinValue;
            }

            set
            {
                // A deserialized int.MinValue clears the nullable rather than casting it to an
                // enum member.
                if (value == int.MinValue)
                {
                    PassUpdaterBatchStatus = null;
                }
                else
                {
                    // The cast does not check that the value is a defined enum member. Unknown
                    // numbers are kept as they are.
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
            // Carries the PASSUpdaterStatus element for the nullable enum. int.MinValue means
            // null, and the element is then omitted.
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
                // int.MinValue maps back to null so that absent and unset stay the same.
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
            // Carries the PaymentAccountType element. The same int.MinValue rule marks the value
            // as unset and omits the element.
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
                    // Undefined numbers pass through the cast unchecked.
                    PaymentAccountType = (PaymentAccountType) value;
                }
            }
        }
    }
}
