/*
 * Carries the general transaction parameters for XML serialization. XmlElement attributes map the
 * .NET-style Id names to the ID spelling used in element names. Amounts default to 0.00 and are
 * omitted when zero. The two enum fields use hidden int proxies with int.MinValue as the unset
 * marker. The date-range bounds are strings with DateTime views that parse and format through
 * Extensions.DateTimeFormatInfo.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using TriPos.Shared.Extensions;

namespace TriPos.Hosts.Express
{
    #pragma warning disable 1591
    public class Parameters
    {
        /// <summary>
        /// XmlElement renames the element to ApplicationID; the same Id-to-ID renaming recurs on
        /// the other identifier properties below.
        /// </summary>
        [XmlElement(ElementName = "ApplicationID")]
        public string ApplicationId { get; set; }

        public string ApprovalNumber { get; set; }

        [DefaultValue(typeof(decimal), "0.00")]
        public decimal ApprovedAmount { get; set; }

        /// <summary>
        /// Transaction date and time are separate strings with no DateTime view, unlike the
        /// date-range bounds further down.
        /// </summary>
        public string ExpressTransactionDate { get; set; }

        public string ExpressTransactionTime { get; set; }

        [XmlElement(ElementName = "HostBatchID")]
        public string HostBatchId { get; set; }

        [XmlElement(ElementName = "HostItemID")]
        public string HostItemId { get; set; }

        [XmlElement(ElementName = "HostReversalQueueID")]
        public string HostReversalQueueId { get; set; }

        [DefaultValue(typeof(decimal), "0.00")]
        public decimal OriginalAuthorizedAmount { get; set; }

        public string ReferenceNumber { get; set; }

        /// <summary>
        /// ReverseOrder proxy carrying a BooleanType enum; null becomes int.MinValue and is left
        /// out of the XML.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "ReverseOrder")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntReverseOrder
        {
            get
            {
                return ReverseOrder.HasValue ? (int)ReverseOrder.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    ReverseOrder = null;
                }
                else
                {
                    ReverseOrder = (BooleanType) value;
                }
            }
        }
        [XmlIgnore]
        public BooleanType? ReverseOrder { get; set; }

        [XmlElement(ElementName = "ShiftID")]
        public string ShiftId { get; set; }

        [XmlElement(ElementName = "SourceTransactionID")]
        public string SourceTransactionId { get; set; }

        [XmlElement(ElementName = "TerminalID")]
        public string TerminalId { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "TerminalType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntTerminalType
        {
            get
            {
                return TerminalType.HasValue ? (int)TerminalType.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    TerminalType = null;
                }
                else
                {
                    // TerminalType names both the property and its enum; the cast binds it as the
                    // type.
                    TerminalType = (TerminalType) value;
                }
            }
        }
        [XmlIgnore]
        public TerminalType? TerminalType { get; set; }

        [XmlElement(ElementName = "TrackingID")]
        public string TrackingId { get; set; }

        [DefaultValue(typeof(decimal), "0.00")]
        public decimal TransactionAmount { get; set; }

        public string TransactionDateTimeBegin { get; set; }

        /// <summary>
        /// Parses TransactionDateTimeBegin with the shared format provider. A null or unparsable
        /// string makes DateTime.Parse throw, which is caught and turned into DateTime.MinValue.
        /// </summary>
        [XmlIgnore]
        public DateTime TransactionDateTimeBeginEx {
            get
            {
                try
                {
                    return DateTime.Parse(TransactionDateTimeBegin, Extensions.DateTimeFormatInfo);
                }
                catch
                {
                }
                return DateTime.MinValue;
            }
            // ToString(IFormatProvider) uses the provider's general date-time pattern, so reading
            // the value back depends on Parse accepting that same pattern.
            set { TransactionDateTimeBegin = value.ToString(Extensions.DateTimeFormatInfo); }
        }

        public string TransactionDateTimeEnd { get; set; }

        [XmlIgnore]
        public DateTime TransactionDateTimeEndEx {
            // End of the range, parsed and formatted exactly like the beginning, with the same
            // MinValue fallback; the two bounds are not compared.
            get
            {
                try
                {
                    return DateTime.Parse(TransactionDateTimeEnd, Extensions.DateTimeFormatInfo);
                }
                catch
                {
                }
                return DateTime.MinValue;
            }
            set { TransactionDateTimeEnd = value.ToString(Extensions.DateTimeFormatInfo); }
        }

        [XmlElement(ElementName = "TransactionID")]
        public string TransactionId { get; set; }

        [XmlElement(ElementName = "TransactionSetupID")]
        public string TransactionSetupId { get; set; }

        /// <summary>
        /// Status and type are free strings rather than enums, so they get no proxy and no
        /// validation.
        /// </summary>
        public string TransactionStatus { get; set; }

        public string TransactionType { get; set; }

        /// <summary>
        /// The element name XID differs from the property's casing, so renaming the property
        /// requires keeping this attribute.
        /// </summary>
        [XmlElement(ElementName = "XID")]
        public string Xid { get; set; }
    }
    #pragma warning restore 1591
}
