using System;
using System.ComponentModel;
using System.Runtime.Serialization;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// One transaction row from a reporting query. The DataMember names set the serialized field
    /// names, so renaming a property does not change its output key.
    /// </summary>
    public class ReportingDataItemDto
    {
        /// <summary>
        /// Response code indicating the outcome of an address verification check.
        /// </summary>
        [DataMember(Name = "avsResponseCode")]
        [Description("Address verification response code.")]
        public string AvsResponseCode { get; set; }
        /// <summary>
        /// Unique merchant account identifier. Assigned by Element Payment.
        /// </summary>
        [DataMember(Name = "acceptorId")]
        [Description("Unique merchant account identifier. Assigned by Element Payment.")]
        public string AcceptorId { get; set; }
        /// <summary>
        /// Unique account ID. Assigned by Element Payment Services.
        /// </summary>
        [DataMember(Name = "accountId")]
        [Description("Unique account ID. Assigned by Element Payment Services.")]
        public string AccountId { get; set; }
        /// <summary>
        /// Unique application identifier. This value is assigned by Element.
        /// </summary>
        [DataMember(Name = "applicationId")]
        [Description("Unique application identifier. This value is assigned by Element.")]
        public string ApplicationId { get; set; }
        /// <summary>
        /// Issuer assigned approval number.
        /// </summary>
        [DataMember(Name = "approvalNumber")]
        [Description("Issuer assigned approval number.")]
        public string ApprovalNumber { get; set; }
        /// <summary>
        /// Approved dollar amount.
        /// </summary>
        [DataMember(Name = "approvedAmount")]
        [Description("Approved dollar amount.")]
        public decimal ApprovedAmount { get; set; }
        /// <summary>
        /// Response code indicating the outcome of an card verification value check.
        /// </summary>
        [DataMember(Name = "cvvResponseCode")]
        [Description("Card verification value response code.")]
        public string CvvResponseCode { get; set; }
        /// <summary>
        /// Brand of the card. Possible values include: Visa, Mastercard, Discover.
        /// </summary>
        [DataMember(Name = "cardLogo")]
        [Description("Brand of the card. Possible values include: Visa, Mastercard, Discover.")]
        public string CardLogo { get; set; }
        /// <summary>
        /// Masked card account number.
        /// </summary>
        [DataMember(Name = "cardNumberMasked")]
        [Description("Masked card account number.")]
        public string CardNumberMasked { get; set; }
        /// <summary>
        /// Type of the card.
        /// </summary>
        [DataMember(Name = "cardType")]
        [Description("Type of the card.")]
        public string CardType { get; set; }
        /// <summary>
        /// Expiration month.
        /// </summary>
        [DataMember(Name = "expirationMonth")]
        [Description("Expiration month.")]
        public string ExpirationMonth { get; set; }
        /// <summary>
        /// Expiration year.
        /// </summary>
        [DataMember(Name = "expirationYear")]
        [Description("Expiration year.")]
        public string ExpirationYear { get; set; }
        /// <summary>
        /// The result of the transaction as determined by Express.
        /// </summary>
        [DataMember(Name = "expressResponseCode")]
        [Description("The result of the transaction as determined by Express.")]
        public string ExpressResponseCode { get; set; }
        /// <summary>
        /// A brief text description of the result of the transaction as determined.
        /// </summary>
        [DataMember(Name = "expressResponseMessage")]
        [Description("A brief text description of the result of the transaction as determined.")]
        public string ExpressResponseMessage { get; set; }
        /// <summary>
        /// The date when Express processed the transaction. The format of this property is YYYYMMDD.
        /// </summary>
        [DataMember(Name = "expressTransactionDate")]
        [Description("The date when Express processed the transaction. The format of this property is YYYYMMDD.")]
        public string ExpressTransactionDate { get; set; }
        /// <summary>
        /// The time when Express processed the transaction. The format of this property is HHMMSS where HH is 00-23.
        /// </summary>
        [DataMember(Name = "expressTransactionTime")]
        [Description("The time when Express processed the transaction. The format of this property is HHMMSS where HH is 00-23.")]
        public string ExpressTransactionTime { get; set; }
        /// <summary>
        /// Host batch ID.
        /// </summary>
        [DataMember(Name = "hostBatchId")]
        [Description("Host batch ID.")]
        public string HostBatchId { get; set; }
        /// <summary>
        /// Host item ID.
        /// </summary>
        [DataMember(Name = "hostItemId")]
        [Description("Host item ID.")]
        public string HostItemId { get; set; }
        /// <summary>
        /// Response code for the transaction returned by the host that processed.
        /// </summary>
        [DataMember(Name = "HostResponseCode")]
        [Description("Response code for the transaction returned by the host that processed.")]
        public string HostResponseCode { get; set; }
        /// <summary>
        /// Response message for the transaction returned by the host that.
        /// </summary>
        [DataMember(Name = "hostResponseMessage")]
        [Description("Response message for the transaction returned by the host that.")]
        public string HostResponseMessage { get; set; }
        /// <summary>
        /// Name.
        /// </summary>
        [DataMember(Name = "name")]
        [Description("Name.")]
        public string Name { get; set; }
        /// <summary>
        /// User assigned reference number.
        /// </summary>
        [DataMember(Name = "referenceNumber")]
        [Description("User assigned reference number.")]
        public string ReferenceNumber { get; set; }
        /// <summary>
        /// Unique terminal identifier assigned by Element Payment Serivces.
        /// </summary>
        [DataMember(Name = "terminalId")]
        [Description("Unique terminal identifier assigned by Element Payment Serivces.")]
        public string TerminalId { get; set; }
        /// <summary>
        /// Time stamp.
        /// </summary>
        [DataMember(Name = "timeStamp")]
        [Description("Time stamp.")]
        public string TimeStamp { get; set; }
        /// <summary>
        /// Indicates whether track data was present in the transaction.
        /// </summary>
        [DataMember(Name = "trackDataPresent")]
        [Description("Indicates whether track data was present in the transaction.")]
        public bool TrackDataPresent { get; set; }
        /// <summary>
        /// Tracking ID.
        /// </summary>
        [DataMember(Name = "trackingId")]
        [Description("Tracking ID.")]
        public string TrackingId { get; set; }
        /// <summary>
        /// Dollar amount of the transaction.
        /// </summary>
        [DataMember(Name = "transactionAmount")]
        [Description("Dollar amount of the transaction.")]
        public decimal TransactionAmount { get; set; }
        /// <summary>
        /// Unique transaction identifier.
        /// </summary>
        [DataMember(Name = "transactionId")]
        [Description("Unique transaction identifier.")]
        public string TransactionId { get; set; }
        /// <summary>
        /// Description of the status/state of the transaction.
        /// </summary>
        [DataMember(Name = "transactionStatus")]
        [Description("Description of the status/state of the transaction.")]
        public string TransactionStatus { get; set; }
        /// <summary>
        /// Status/state of the transaction.
        /// </summary>
        [DataMember(Name = "transactionStatusCode")]
        [Description("Status/state of the transaction.")]
        public string TransactionStatusCode { get; set; }
        /// <summary>
        /// Type of transaction.
        /// </summary>
        [DataMember(Name = "transactionType")]
        [Description("Type of transaction.")]
        public string TransactionType { get; set; }
        /// <summary>
        /// Express Enum Int Express Response Code.
        /// </summary>
        [DataMember(Name = "expressEnumIntExpressResponseCode")]
        [Description("Express Enum Int Express Response Code.")]
        public int ExpressEnumIntExpressResponseCode { get; set; }
        /// <summary>
        /// Express Enum Int Transaction Status Code.
        /// </summary>
        [DataMember(Name = "expressEnumIntTransactionStatusCode")]
        [Description("Express Enum Int Transaction Status Code.")]
        public int ExpressEnumIntTransactionStatusCode { get; set; }
        /// <summary>
        /// Express Bool String Track Data Present.
        /// </summary>
        [DataMember(Name = "expressBoolStringTrackDataPresent")]
        [Description("Express Bool String Track Data Present.")]
        public string ExpressBoolStringTrackDataPresent { get; set; }
    }
}
