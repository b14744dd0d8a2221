using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Request for a receipt based on information from a transaction.
    /// </summary>
    public class ReceiptRequestDto : IReceiptInfo, ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// Gets or sets the Lane Id
        /// </summary>
        public int LaneId { get; set; }
        /// <summary>
        /// Gets or sets the Acceptor Id
        /// </summary>
        public string AcceptorId { get; set; }
        /// <summary>
        /// Gets or sets the Account Id
        /// </summary>
        public string AccountId { get; set; }
        /// <summary>
        /// Gets or sets the Account Number
        /// </summary>
        public string AccountNumber { get; set; }
        /// <summary>
        /// Gets or sets the Request Id
        /// </summary>
        public string RequestId { get; set; }
        /// <summary>
        /// Gets or sets the Approval Number
        /// </summary>
        public string ApprovalNumber { get; set; }
        /// <summary>
        /// Gets or sets the Card Logo
        /// </summary>
        public string CardLogo { get; set; }
        /// <summary>
        /// Gets or sets the Cashback Amount
        /// </summary>
        public decimal? CashbackAmount { get; set; }
        /// <summary>
        /// Gets or sets the Receipt Copy Type
        /// </summary>
        public ReceiptCopyType CopyType { get; set; }
        /// <summary>
        /// Gets or sets the Currency Code
        /// </summary>
        public CurrencyCodeDto CurrencyCode { get; set; }
        /// <summary>
        /// Gets or sets the Custom Template
        /// </summary>
        public string CustomTemplate { get; set; }
        /// <summary>
        /// Gets or sets the EMV
        /// </summary>
        public ReceiptEmvDto Emv { get; set; }
        /// <summary>
        /// Gets or sets the Transaction Entry Mode
        /// </summary>
        public TransactionDataEntryModeDto? EntryMode { get; set; }
        /// <summary>
        /// Gets or sets the Footer
        /// </summary>
        public List<string> Footer { get; set; }
        /// <summary>
        /// Gets or sets the Header
        /// </summary>
        public List<string> Header { get; set; }
        /// <summary>
        /// Gets or sets the Host Response Code
        /// </summary>
        public string HostResponseCode { get; set; }
        /// <summary>
        /// Gets or sets the flag indicating if the transaction was approved.
        /// </summary>
        public bool? IsApproved { get; set; }
        /// <summary>
        /// Gerts or sets the MerchantID
        /// </summary>
        public string MerchantId { get; set; }
        /// <summary>
        /// Gets or sets the flag indicating if the pin was verified
        /// </summary>
        public bool? PinVerified { get; set; }
        /// <summary>
        /// Gets or sets the receipt type
        /// </summary>
        public ReceiptType ReceiptType { get; set; }
        /// <summary>
        /// Gets or sets the Reference Number
        /// </summary>
        public string ReferenceNumber { get; set; }
        /// <summary>
        /// Gets or sets the Subtotal Amount
        /// </summary>
        public decimal? SubTotalAmount { get; set; }
        /// <summary>
        /// Gets or sets the Terminal ID
        /// </summary>
        public string TerminalId { get; set; }
        /// <summary>
        /// Gets or sets the Tip Amount
        /// </summary>
        public decimal? TipAmount { get; set; }
        /// <summary>
        /// Gets or sets the Total Amount
        /// </summary>
        public decimal? TotalAmount { get; set; }
        /// <summary>
        /// Gets or sets the Transaction Datetime
        /// </summary>
        public string TransactionDateTime { get; set; }
        /// <summary>
        /// Gets or sets the transaction ID (TransID)
        /// </summary>
        public string TransactionId { get; set; }
        /// <summary>
        /// Gets or sets the Surcharge Amount
        /// </summary>
        public decimal? SurchargeAmount { get; set; }
    }
     
}
