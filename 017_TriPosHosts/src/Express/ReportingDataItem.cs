using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Represents a data item that can be found in a reporting query response
    /// </summary>
    [XmlRoot(ElementName = "Item", Namespace = "https://reporting.elementexpress.com")]
    public class ReportingDataItem
    {
        /// <summary>
        /// Gets or sets the AVS response code.
        /// </summary>
        /// <value>
        /// The AVS response code.
        /// </value>
        [XmlElement(ElementName = "AVSResponseCode")]
        public string AvsResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the acceptor identifier.
        /// </summary>
        /// <value>
        /// The acceptor identifier.
        /// </value>
        [XmlElement(ElementName = "AcceptorID")]
        public string AcceptorId { get; set; }

        /// <summary>
        /// Gets or sets the account identifier.
        /// </summary>
        /// <value>
        /// The account identifier.
        /// </value>
        [XmlElement(ElementName = "AccountID")]
        public string AccountId { get; set; }

        /// <summary>
        /// Gets or sets the application identifier.
        /// </summary>
        /// <value>
        /// The application identifier.
        /// </value>
        [XmlElement(ElementName = "ApplicationID")]
        public string ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the approval number.
        /// </summary>
        /// <value>
        /// The approval number.
        /// </value>
        public string ApprovalNumber { get; set; }

        /// <summary>
        /// Gets or sets the approved amount.
        /// </summary>
        /// <value>
        /// The approved amount.
        /// </value>
        [DefaultValue(typeof (decimal), "0.00")]
        public decimal ApprovedAmount { get; set; }

        /// <summary>
        /// Gets or sets the CVV response code.
        /// </summary>
        /// <value>
        /// The CVV response code.
        /// </value>
        [XmlElement(ElementName = "CVVResponseCode")]
        public string CvvResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the card logo.
        /// </summary>
        /// <value>
        /// The card logo.
        /// </value>
        public string CardLogo { get; set; }

        /// <summary>
        /// Gets or sets the card number masked.
        /// </summary>
        /// <value>
        /// The card number masked.
        /// </value>
        public string CardNumberMasked { get; set; }

        /// <summary>
        /// Gets or sets the type of the card.
        /// </summary>
        /// <value>
        /// The type of the card.
        /// </value>
        public string CardType { get; set; }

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
        /// Gets or sets the express response code.
        /// </summary>
        /// <value>
        /// The express response code.
        /// </value>
        [XmlIgnore]
        public ResponseCode ExpressResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the express response message.
        /// </summary>
        /// <value>
        /// The express response message.
        /// </value>
        public string ExpressResponseMessage { get; set; }

        /// <summary>
        /// Gets or sets the express transaction date.
        /// </summary>
        /// <value>
        /// The express transaction date.
        /// </value>
        public string ExpressTransactionDate { get; set; }

        /// <summary>
        /// Gets or sets the express transaction time.
        /// </summary>
        /// <value>
        /// The express transaction time.
        /// </value>
        public string ExpressTransactionTime { get; set; }

        /// <summary>
        /// Gets or sets the host batch identifier.
        /// </summary>
        /// <value>
        /// The host batch identifier.
        /// </value>
        [XmlElement(ElementName = "HostBatchID")]
        public string HostBatchId { get; set; }

        /// <summary>
        /// Gets or sets the host item identifier.
        /// </summary>
        /// <value>
        /// The host item identifier.
        /// </value>
        [XmlElement(ElementName = "HostItemID")]
        public string HostItemId { get; set; }

        /// <summary>
        /// Gets or sets the host response code.
        /// </summary>
        /// <value>
        /// The host response code.
        /// </value>
        public string HostResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the host response message.
        /// </summary>
        /// <value>
        /// The host response message.
        /// </value>
        public string HostResponseMessage { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the reference number.
        /// </summary>
        /// <value>
        /// The reference number.
        /// </value>
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the terminal identifier.
        /// </summary>
        /// <value>
        /// The terminal identifier.
        /// </value>
        [XmlElement(ElementName = "TerminalID")]
        public string TerminalId { get; set; }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>
        /// The time stamp.
        /// </value>
        public string TimeStamp { get; set; }

        /// <summary>
        /// Gets the time stamp ex.
        /// </summary>
        /// <value>
        /// The time stamp ex.
        /// </value>
        [XmlIgnore]
        public DateTime TimeStampEx
        {
            // TimeStamp must hold no offset of its own, because one is appended here. An
            // unparsable or missing value throws, since there is no try/catch.
            get
            {
                // First parses the text as UTC-6. For example, "2015-07-01T10:00:00-06:00" is
                // 16:00 UTC.
                var offset = DateTimeOffset.Parse(TimeStamp + "-06:00");
                // The daylight-saving check uses the US Central zone the text was written in (its
                // Windows or IANA id), not this machine's local time zone.
                if (TimeZoneInfo.GetSystemTimeZones().First(zone => zone.Id == "Central Standard Time" || zone.Id == "America/Chicago").IsDaylightSavingTime(offset))
                {
                    // During daylight saving the text is reparsed as UTC-5. The same example
                    // becomes 15:00 UTC.
                    offset = DateTimeOffset.Parse(TimeStamp + "-05:00");
                }

                // Returns the instant in the machine's local time. The result changes with the
                // host's time zone settings.
                return offset.LocalDateTime;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [track data present].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [track data present]; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool TrackDataPresent { get; set; }

        /// <summary>
        /// Gets or sets the express string bool on/off track data presence. This exists to support the on/off string nature of Express Bools.
        /// </summary>
        /// <value>
        /// The express bool on/off string.
        /// </value>
        [XmlElement(ElementName = "TrackDataPresent")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        public string ExpressBoolStringTrackDataPresent { get { return this.TrackDataPresent.ToString().ToUpper(); } set { this.TrackDataPresent = value.Equals("true", StringComparison.CurrentCultureIgnoreCase); } }

        /// <summary>
        /// Gets or sets the tracking identifier.
        /// </summary>
        /// <value>
        /// The tracking identifier.
        /// </value>
        [XmlElement(ElementName = "TrackingID")]
        public string TrackingId { get; set; }

        /// <summary>
        /// Gets or sets the transaction amount.
        /// </summary>
        /// <value>
        /// The transaction amount.
        /// </value>
        [DefaultValue(typeof (decimal), "0.00")]
        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// Gets or sets the transaction identifier.
        /// </summary>
        /// <value>
        /// The transaction identifier.
        /// </value>
        [XmlElement(ElementName = "TransactionID")]
        public string TransactionId { get; set; }

        /// <summary>
        /// Gets or sets the transaction status.
        /// </summary>
        /// <value>
        /// The transaction status.
        /// </value>
        public string TransactionStatus { get; set; }

        /// <summary>
        /// Gets or sets the transaction status code.
        /// </summary>
        /// <value>
        /// The transaction status code.
        /// </value>
        [XmlIgnore]
        public TransactionStatusCode TransactionStatusCode { get; set; }

        /// <summary>
        /// Gets or sets the type of the transaction.
        /// </summary>
        /// <value>
        /// The type of the transaction.
        /// </value>
        public string TransactionType { get; set; }

        /// <summary>
        /// Gets or sets the express int express response code.
        /// </summary>
        /// <value>
        /// The express int express response code.
        /// </value>
        [XmlElement(ElementName = "ExpressResponseCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntExpressResponseCode
        {
            // The enum is not nullable, so there is no int.MinValue check. An unset code writes as
            // its underlying 0.
            get { return (int) ExpressResponseCode; }
            // Any int is cast without a range check. An element absent from the XML leaves the
            // enum at its default.
            set { ExpressResponseCode = (ResponseCode) value; }
        }

        /// <summary>
        /// Gets or sets the express int transaction status code.
        /// </summary>
        /// <value>
        /// The express int transaction status code.
        /// </value>
        [XmlElement(ElementName = "TransactionStatusCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntTransactionStatusCode
        {
            // Same pattern for TransactionStatusCode: no null sentinel, and the enum's int value
            // goes out directly.
            get { return (int) TransactionStatusCode; }
            // Incoming numbers are kept even when no named TransactionStatusCode member matches.
            set { TransactionStatusCode = (TransactionStatusCode) value; }
        }
    }
}
