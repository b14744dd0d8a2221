namespace TriPos.Hosts.Express
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Shared.Common;

    /// <summary>
    /// Transaction information.
    /// </summary>
    public class Transaction
    {
        /// <summary>
        /// Transaction-specific data provided by the acquirer.
        /// </summary>
        public string AcquirerData { get; set; }

        /// <summary>
        /// Card issuer's authorization code.
        /// </summary>
        public string ApprovalNumber { get; set; }

        /// <summary>
        /// Amount of the transaction that was approved. In the case of a split tender transaction, ApprovedAmount may be less than the TransactionAmount.
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal ApprovedAmount { get; set; }

        /// <summary>
        /// Indicates the balance on the prepaid card.
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal BalanceAmount { get; set; }

        /// <summary>
        /// Currency of BalanceAmount.
        /// </summary>
        public string BalanceCurrencyCode { get; set; }

        /// <summary>
        /// Indicates bill payment transaction.
        /// </summary>
        [XmlIgnore]
        public BooleanType? BillPaymentFlag { get; set; }

        /// <summary>
        /// Amount to be withdrawn from the cardholder's account.
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal CashBackAmount { get; set; }

        /// <summary>
        /// Identifies the clerk associated with the transaction.
        /// </summary>
        public string ClerkNumber { get; set; }

        /// <summary>
        /// Cardholder assigned code to identify any additional cardholder information (purchase order number, etc.).
        /// </summary>
        public string CommercialCardCustomerCode { get; set; }

        /// <summary>
        /// Host response code specific to CommercialCard transactions.
        /// </summary>
        public string CommercialCardResponseCode { get; set; }

        /// <summary>
        /// Amount of convenience fee charged for a Bill Payment transaction.
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal ConvenienceFeeAmount { get; set; }

        /// <summary>
        /// Indicates the currency of the transaction.
        /// Note: A valid currency code is optional.
        /// If the currency code is not specified, Express and the Host will use the default currency of the of the host.
        /// Example: USA default currency is USD.
        /// </summary>
        [XmlIgnore]
        public CurrencyCodeDto? CurrencyCode { get; set; }

        /// <summary>
        /// Indicates whether to disable duplicate transaction processing.
        /// </summary>
        [XmlIgnore]
        public BooleanType? DuplicateCheckDisableFlag { get; set; }

        /// <summary>
        /// Indicates whether the client can override a duplicate transaction error message.
        /// </summary>
        [XmlIgnore]
        public BooleanType? DuplicateOverrideFlag { get; set; }

        /// <summary>
        /// EBT type of an EBT voucher, the EbtTypeForExpress value as a number; 0 (not specified)
        /// is not sent.
        /// </summary>
        [XmlElement(ElementName = "EBTType")]
        [DefaultValue(0)]
        public int EbtType { get; set; }

        /// <summary>
        /// Host provides a transaction identifier for transactions that are not declined, so that the host can associate subsequent transactions with the original one.
        /// </summary>
        [XmlElement(ElementName = "HostTransactionID")]
        public string HostTransactionId { get; set; }

        /// <summary>
        /// Indicates the type of market where the transaction occurs.
        /// </summary>
        [XmlIgnore]
        public MarketCodeDto? MarketCode { get; set; }

        /// <summary>
        /// Encrypted tokenized value representing cardholder's CVV or CID (not stored or returned by Token Services).
        /// </summary>
        public string MerchantVerificationValue { get; set; }

        /// <summary>
        /// Actual amount authorized as per host. 
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal OriginalAuthorizedAmount { get; set; }

        /// <summary>
        /// Indicates whether Express will return an approval even if the approved amount is less than the requested amount.
        /// Note:  This field is always returned.
        /// This means, for example, if PartialApprovedFlag = b0 (dont allow) and the cardholder has a $50.00 limit with $125.00 transaction.
        /// Express returns a decline (PartialApprovedFlag = 0) response with ApprovedAmount = 0.00 and OriginalAuthorizedAmount = 50.00.
        /// </summary>
        [XmlIgnore]
        public BooleanType? PartialApprovedFlag { get; set; }

        /// <summary>
        /// Identifies the Express processor being used.
        /// Example: The Express TSYS processor is identified as X003.
        /// </summary>
        public string ProcessorName { get; set; }

        /// <summary>
        /// Indicates the response was for a Recurring Billing transaction when value is set to "1".
        /// </summary>
        [XmlIgnore]
        public BooleanType? RecurringFlag { get; set; }

        /// <summary>
        /// Unique value assigned to the transaction by the credit card processor.
        /// </summary>
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Type of credit card reversal.
        /// </summary>
        [XmlIgnore]
        public TransactionReversalType? ReversalType { get; set; }

        /// <summary>
        /// Amount of sales tax in the transaction that is being processed. 
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal SalesTaxAmount { get; set; }

        /// <summary>
        /// Value assigned to the shift.
        /// </summary>
        [XmlElement(ElementName = "ShiftID")]
        public string ShiftId { get; set; }

        /// <summary>
        /// Transaction ticket number issued by the merchant. 
        /// </summary>
        public string TicketNumber { get; set; }

        /// <summary>
        /// Amount of the dining services tip for dining transactions, etc.
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal TipAmount { get; set; }

        /// <summary>
        /// Total approved amount on the open authorization including any partially approved transactions. Or, in the case of an AVSOnlyVerify or AVSOnly request, the amount returned indicates the minimal amount available for the card.
        /// Tokens: This field is only returned for actual purchase requests, not Token Services requests (token generation and token update).
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal TotalAuthorizedAmount { get; set; }

        /// <summary>
        /// Totals amount for the transaction. This amount is the total monetary amount
        /// and does not include other amounts (tip, sales tax, etc.).
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal? TransactionAmount { get; set; }

        /// <summary>
        /// Unique ID for the transaction (generated by Express).
        /// </summary>
        [XmlElement(ElementName = "TransactionID")]
        public string TransactionId { get; set; }

        /// <summary>
        /// Unique ID for a specific transaction setup (generated by Express).
        /// </summary>
        [XmlElement(ElementName = "TransactionSetupID")]
        public string TransactionSetupId { get; set; }

        /// <summary>
        /// Status of the transaction.
        /// </summary>
        public string TransactionStatus { get; set; }

        /// <summary>
        /// Status of the transaction.
        /// </summary>
        [XmlIgnore]
        public TransactionStatusCode? TransactionStatusCode { get; set; }

        /// <summary>
        /// Number of the paper EBT voucher.
        /// </summary>
        public string VoucherNumber { get; set; }

        /// <summary>
        /// Indicates bill payment transaction.
        /// </summary>
        [XmlElement(ElementName = "BillPaymentFlag")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntBillPaymentFlag
        {
            // BillPaymentFlag travels as its numeric BooleanType code. Int32.MinValue means
            // absent, and with DefaultValue it keeps the element out of the XML.
            get
            { return BillPaymentFlag.HasValue ? (int)BillPaymentFlag.Value : Int32.MinValue; }
            // Any value other than Int32.MinValue is cast unchecked to BooleanType.
            set
            { if (value == Int32.MinValue) BillPaymentFlag = null; else BillPaymentFlag = (BooleanType)value; }
        }

        /// <summary>
        /// Indicates the currency of the transaction.
        /// Note: A valid currency code is optional.
        /// If the currency code is not specified, Express and the Host will use the default currency of the of the host.
        /// Example: USA default currency is USD.
        /// </summary>
        [XmlElement(ElementName = "CurrencyCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntCurrencyCode
        {
            // CurrencyCode is written as the integer value of CurrencyCodeDto, not as the enum
            // name.
            get
            { return CurrencyCode.HasValue ? (int)CurrencyCode.Value : Int32.MinValue; }
            // An incoming Int32.MinValue leaves CurrencyCode null. Otherwise the number is cast
            // unchecked to CurrencyCodeDto.
            set
            { if (value == Int32.MinValue) CurrencyCode = null; else CurrencyCode = (CurrencyCodeDto)value; }
        }

        /// <summary>
        /// Indicates whether to disable duplicate transaction processing.
        /// </summary>
        [XmlElement(ElementName = "DuplicateCheckDisableFlag")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntDuplicateCheckDisableFlag
        {
            // This maps DuplicateCheckDisableFlag using the Int32.MinValue sentinel for null.
            get
            { return DuplicateCheckDisableFlag.HasValue ? (int)DuplicateCheckDisableFlag.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) DuplicateCheckDisableFlag = null; else DuplicateCheckDisableFlag = (BooleanType)value; }
        }

        /// <summary>
        /// Indicates whether a client can override a duplicate transaction error message.
        /// </summary>
        [XmlElement(ElementName = "DuplicateOverrideFlag")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntDuplicateOverrideFlag
        {
            // This maps DuplicateOverrideFlag using the Int32.MinValue sentinel for null.
            get
            { return DuplicateOverrideFlag.HasValue ? (int)DuplicateOverrideFlag.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) DuplicateOverrideFlag = null; else DuplicateOverrideFlag = (BooleanType)value; }
        }

        /// <summary>
        /// Indicates the type of market where the transaction occurs.
        /// </summary>
        [XmlElement(ElementName = "MarketCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntMarketCode
        {
            // This maps MarketCode using the Int32.MinValue sentinel for null.
            get
            { return MarketCode.HasValue ? (int)MarketCode.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) MarketCode = null; else MarketCode = (MarketCodeDto)value; }
        }

        /// <summary>
        /// Indicates whether Express will return an approval even if the approved amount is less than the requested amount.
        /// Note: This field is always returned.
        /// This means, for example, if PartialApprovedFlag = b0 (don't allow) and the cardholder has a $50.00 limit with a $125.00 transaction.
        /// Express returns a decline (PartialApprovedFlag = 0) response with ApprovedAmount = 0.00 and OriginalAuthorizedAmount = 50.00.
        /// </summary>
        [XmlElement(ElementName = "PartialApprovedFlag")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntPartialApprovedFlag
        {
            // This maps PartialApprovedFlag using the Int32.MinValue sentinel for null.
            get
            { return PartialApprovedFlag.HasValue ? (int)PartialApprovedFlag.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) PartialApprovedFlag = null; else PartialApprovedFlag = (BooleanType)value; }
        }

        /// <summary>
        /// Indicates the response was for a Recurring Billing transaction.
        /// </summary>
        [XmlElement(ElementName = "RecurringFlag")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntRecurringFlag
        {
            // This maps RecurringFlag using the Int32.MinValue sentinel for null.
            get
            { return RecurringFlag.HasValue ? (int)RecurringFlag.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) RecurringFlag = null; else RecurringFlag = (BooleanType)value; }
        }

        /// <summary>
        /// Type of credit card reversal.
        /// </summary>
        [XmlElement(ElementName = "ReversalType")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntReversalType
        {
            // This maps ReversalType using the Int32.MinValue sentinel for null.
            get
            { return ReversalType.HasValue ? (int)ReversalType.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) ReversalType = null; else ReversalType = (TransactionReversalType)value; }
        }

        /// <summary>
        /// Status of the transaction.
        /// </summary>
        [XmlElement(ElementName = "TransactionStatusCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntTransactionStatusCode
        {
            // TransactionStatusCode is written numerically, separately from the free-text
            // TransactionStatus string.
            get
            { return TransactionStatusCode.HasValue ? (int)TransactionStatusCode.Value : Int32.MinValue; }
            // An incoming Int32.MinValue clears TransactionStatusCode. Other values are cast
            // unchecked.
            set
            { if (value == Int32.MinValue) TransactionStatusCode = null; else TransactionStatusCode = (TransactionStatusCode)value; }
        }

        /// <summary>
        /// Merchant Supplied Transaction ID
        /// </summary>
        public string MerchantSuppliedTransactionID { get; set; }
        
        /// <summary>
        /// Allows for excluding the transaction amount from serialization when it has no value.
        /// </summary>
        public bool ShouldSerializeTransactionAmount()
        {
            // XmlSerializer calls this ShouldSerialize pattern method, so a null TransactionAmount
            // is left out of the XML instead of being written as an empty element.
            return TransactionAmount.HasValue;
        }
    }
    
}
