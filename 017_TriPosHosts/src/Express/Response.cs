namespace TriPos.Hosts.Express
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Messages;
    using Shared.Common;
    using Shared.Configuration;
    using Shared.Models;

    /// <summary>
    ///     Represents the response to a transaction request.
    /// </summary>
    [XmlRoot(ElementName = "Response")]
    public class Response
    {
        /// <summary>
        /// Billing or shipping addresses of the cardholder.
        /// </summary>
        public Address Address { get; set; }

        /// <summary>
        ///     BIN product details.
        /// </summary>
        [XmlElement(ElementName = "BIN")]
        public Bin Bin { get; set; }

        /// <summary>
        ///     Enhanced Bin product details.
        /// </summary>
        [XmlElement(ElementName = "EnhancedBIN")]
        public EnhancedBin EnhancedBin { get; set; }

        /// <summary>
        /// Credit transaction batch information.
        /// </summary>
        public Batch Batch { get; set; }

        /// <summary>
        /// EMV information provided in a Level 3 or Full Data transaction.
        /// </summary>
        public Card Card { get; set; }

        /// <summary>
        /// Encrypted tokenized value representing the cardholder's account number (only available if CardHolderPresentCode = Present and CardInputCode = Keyed).
        /// </summary>
        public Token Token { get; set; }

        /// <summary>
        /// Credentials received in response (applicable only if Credential.CredentialOnFileType is PaymentAccount).
        /// </summary>
        public Credentials Credentials { get; set; }

        /// <summary>
        /// Response code for the Express Gateway.
        /// </summary>
        [XmlIgnore]
        public ResponseCode? ExpressResponseCode { get; set; }

        /// <summary>
        /// Message corresponding to the Express Response Code.
        /// </summary>
        public string ExpressResponseMessage { get; set; }

        /// <summary>
        /// Transaction settlement date.
        /// </summary>
        public string ExpressTransactionDate { get; set; }

        /// <summary>
        /// Transaction settlement date time.
        /// </summary>
        [XmlIgnore]
        public DateTime ExpressTransactionDateTimeEx
        {
            // Only a null ExpressTransactionDate gives MinValue. If the date is set but the time
            // or time zone is null, or the strings are too short, this throws instead.
            get
            {
                // The date arrives as yyyyMMdd and the time as HHmmss. Slashes and colons are
                // inserted, and the later index goes in first so the earlier insert does not shift
                // it. For example, 20240131 becomes 2024/01/31, and 143005 becomes 14:30:05.
                return ExpressTransactionDate == null
                           ? DateTime.MinValue
                           : (DateTime.Parse((ExpressTransactionDate.Insert(6, "/").Insert(4, "/")) +
                                  "T" +
                                  ExpressTransactionTime.Insert(4, ":").Insert(2, ":") +
                                  ExpressTransactionTimezone.Substring(0,
                                            ExpressTransactionTimezone.LastIndexOf(':')).Replace("UTC", string.Empty)));

            }
        }

        /// <summary>
        /// Transaction settlement time.
        /// </summary>
        public string ExpressTransactionTime { get; set; }

        /// <summary>
        /// Transaction settlement time zone.
        /// </summary>
        public string ExpressTransactionTimezone { get; set; }

        /// <summary>
        /// Response code provided by the encrypted stripe card reader.
        /// </summary>
        public string HostResponseCode { get; set; }

        /// <summary>
        /// Response message provided by the encrypted stripe card reader.
        /// </summary>
        public string HostResponseMessage { get; set; }

        /// <summary>
        /// Transaction date time from the host.
        /// </summary>
        public string HostTransactionDateTime { get; set; }

        [XmlIgnore]
        public DateTime HostTransactionDateTimeEx 
        {
            // HostTransactionDateTime is parsed with DateTime.Parse under the current culture. A
            // null value gives MinValue, and unparseable text throws.
            get
            {
                return HostTransactionDateTime != null ? DateTime.Parse(HostTransactionDateTime) : DateTime.MinValue;
            }
        }

        [XmlIgnore]
        public Uri HostedPaymentsUrl
        {
            get
            {
                // A link is only built when this response was produced for a
                // TransactionSetupResponseMessage. Any other message type always yields null.
                if (Type == typeof(TransactionSetupResponseMessage))
                {
                    // The null-conditional operator covers a missing TransactionSetup element, so
                    // a response without a setup id returns null instead of throwing.
                    if (!string.IsNullOrEmpty(this.TransactionSetup?.TransactionSetupId))
                        return GetHostedPaymentsUrlWithTransactionSetupId();
                }
                return null;
            }
        }

        /// <summary>
        /// The public call does not check TransactionSetup or its id the way HostedPaymentsUrl
        /// does, so callers are expected to guard first.
        /// </summary>
        public Uri GetHostedPaymentsUrlWithTransactionSetupId()
        {
            // TestCertification decides between the certification host and the live host.
            var url = ApplicationConfig.IsTestMode(TestCertification)
                ? "https://certtransaction.hostedpayments.com"
                : "https://transaction.hostedpayments.com";
            // The setup id is passed to the host as the TransactionSetupID query parameter.
            return new Uri(url + "/?TransactionSetupID=" + Uri.EscapeDataString(this.TransactionSetup.TransactionSetupId));
        }

        /// <summary>
        /// Details of the payment account to which the transaction is applied.
        /// </summary>
        public PaymentAccount PaymentAccount { get; set; }

        /// <summary>
        /// Transaction query response.
        /// </summary>
        public QueryDataItem[] QueryData { get; set; }

        /// <summary>
        /// Reporting data (returned only if the reporting request successful).
        /// </summary>
        public ReportingDataItem[] ReportingData { get; set; }

        /// <summary>
        /// Value assigned to all transactions by Express for reporting purposes.
        /// </summary>
        [XmlElement(ElementName = "ReportingID")]
        public string ReportingId { get; set; }

        /// <summary>
        /// Value assigned by TerminalRemoteFunctions.GetService.GetServices.
        /// </summary>
        [XmlElement(ElementName = "ServicesID")]
        public string ServicesId { get; set; }

        /// <summary>
        /// Transaction details returned for certain transaction types, 
        /// such as TransactionQuery and CreditReturn (Token Services).
        /// </summary>
        public Transaction Transaction { get; set; }

        /// <summary>
        /// Error message regarding the recurring data.
        /// </summary>
        [XmlElement(ElementName = "TransactionUpdateRequired")]
        public int TransactionUpdateRequired { get; set; }

        /// <summary>
        /// Hosted transaction setup response.
        /// </summary>
        public TransactionSetup TransactionSetup { get; set; }

        #region Used for expressing EXACT enum values instead of enum names

        /// <summary>
        /// Response code for the Express Gateway.
        /// </summary>
        [XmlElement(ElementName = "ExpressResponseCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntExpressResponseCode
        {
            // Int32.MinValue stands for "no value" on the wire. Together with
            // DefaultValue(Int32.MinValue), this keeps the element out of the XML when the enum is
            // null.
            get 
                { return ExpressResponseCode.HasValue ? (int)ExpressResponseCode.Value : Int32.MinValue; }
            // Any other integer is cast to the enum unchecked, so an undefined numeric code is
            // kept as it is rather than rejected.
            set
                { if (value == Int32.MinValue) ExpressResponseCode = null; else ExpressResponseCode = (ResponseCode)value; }
        }

        #endregion

        /// <summary>
        /// This is set by the host code and never read from or written to the XML.
        /// </summary>
        [XmlIgnore]
        internal TestModeDto TestCertification {get;set;}

        /// <summary>
        /// This records the response message type, and HostedPaymentsUrl reads it.
        /// </summary>
        [XmlIgnore]
        internal Type Type { get; set; }
    }
}
