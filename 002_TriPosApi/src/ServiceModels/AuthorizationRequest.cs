using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Request a new card authorization
    /// </summary>
    [DataContract(Name = "authorizationRequest")]
    [TriPosRoute("/v1/authorization", "POST", "authorization",
        ExpressMethods = "CreditCardAuthorization",
        Notes =
            "This creates a transaction used to hold funds when the total amount of the purchase is unknown. The " +
            "Incremental Authorization HATEAOS link is supported for market codes that are supported by Express. " +
            "Additionally, this endpoint supports QuickChip/PreRead functionality. See <a href='../help/kb/QuickChipConfiguration.html'> QuickChip/PreRead documentation</a> for more information.",
        Summary = "Creates a new card authorization based on the passed in parameters")]
    [ApiResponse(System.Net.HttpStatusCode.BadRequest, "1) Returned if client sends in all 5 of the healthcare values as positive values. 2) Returned if any healthcare field has a negative value. 3) Returned if healthcare Total field is less than sum of the other healthcare fields. 4) Returned if MarketCode is not HotelLodging but the request includes lodging parameters on a valid lodging request. 5) Returned if the lodging duration is less than 0 on a valid lodging request.")]
    [ApiResponse(System.Net.HttpStatusCode.Unauthorized,
        "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class AuthorizationRequest : LaneRequest, IReturn<AuthorizationResponse>, ILaneLockingRequest,
        IHealthcareRequest, IStoreForwardRequest, IHasConfigurationRequest
    {
        // Every construction path leaves Configuration, Healthcare and Action non-null, so code
        // reading a freshly built request can use them without checks. A deserializer that sets a
        // property to null explicitly can still replace these values afterwards.
        public AuthorizationRequest()
        {
            // The config object is created here so that an omitted "configuration" section still
            // yields an empty override set. Values left unset inside it fall back to
            // triPOS.config.
            Configuration = new AuthorizationRequestConfiguration();
            // Healthcare is created even when the client sends no healthcare section. Any
            // validation of the healthcare amounts therefore sees a zeroed object rather than
            // null.
            Healthcare = new Healthcare();
            // An empty string matches the documented DefaultParam of "" for action. It means
            // neither 'store' nor 'forward' was asked for.
            Action = string.Empty; 
        }

        // Action is free text up to 16 characters. Only 'store' and 'forward' are described as
        // meaningful values, and the check against them happens outside this class.
        [DataMember(Name = "action")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "action",
            Description = "The action to perform with the authorization. This can either be 'store' or 'forward'.")]
        [Description("The action to perform with the authorization. This can either be 'store' or 'forward'.")]
        [Parameters(Max = "16", DefaultParam = "")]
        public string Action { get; set; }

        // RequestIdToForward is a Guid, not a string, so it can never be null. When it is absent
        // it stays Guid.Empty, and consumers must treat that value as "nothing to forward". The
        // documented Max of 36 matches the hyphenated Guid text form.
        [DataMember(Name = "requestIdToForward")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "requestIdToForward",
            Description = "The request ID of the stored transaction to forward.")]
        [Description("The request ID of the stored transaction to forward.")]
        [Parameters(Max = "36", DefaultParam = "")]
        public Guid RequestIdToForward { get; set; }        

        /// <summary>
        /// Gets or sets the cardholder address.
        /// </summary>
        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        [Parameters(Max = "", DefaultParam = "")]
        public Address Address { get; set; }

        /// <summary>
        /// Gets or sets the configuration of this authorization request
        /// </summary>
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        [Parameters(Max = "", DefaultParam = "")]
        public AuthorizationRequestConfiguration Configuration { get; set; }

        /// <summary>
        /// Gets or sets the convenience fee amount.
        /// This amount is added to the TotalAmount before the cardholder is charged
        /// </summary>
        [DataMember(Name = "convenienceFeeAmount", IsRequired = false)]
        [Description("The convenience fee amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal ConvenienceFeeAmount { get; set; }

        /// <summary>
        /// Non-Standard Value - Please see Estimated Pre-Auth support in Express documentation.
        /// </summary>
		[DataMember(Name = "estimatedAmountIndicator", IsRequired = false)]
        [Description("The EstimatedAmountIndicator can be used by merchants/integrators to define the TransactionAmount submitted to Express either as an Estimated Amount (i.e. amount to charge cardholder may change) or a Final Amount (i.e. amount to charge cardholder will not change).  It will be a 1-character request field supporting the following request settings:")]
        [ApiAllowableValues("EstimatedAmountIndicator", " (0 or empty/missing) = Default/Unknown", "1 = Estimated Amount", "2 = Final Amount")]
        [Parameters(Max = "1", DefaultParam = "0")]
        public string EstimatedAmountIndicator { get; set; }

        /// <summary>
        /// Gets or sets the tip amount.
        /// This amount is added to the TotalAmount before the cardholder is charged
        /// </summary>
        [DataMember(Name = "tipAmount", IsRequired = false)]
        [Description("The tip amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged.")]
        [Parameters(Max = "12", DefaultParam = "0.00")]
        public decimal TipAmount { get; set; }

        /// <summary>
        /// Gets or sets the transaction total amount to charge.
        /// This is the amount of funds to move on the card
        /// </summary>
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public string TransactionAmount { get; set; }
        
        /// <summary>
        /// Gets or sets the sales tax.
        /// </summary>
        [DataMember(Name = "salesTaxAmount", IsRequired = false)]
        [Description("The amount of sales tax for the transaction. This is for Level II, submit amount for tax or 0.00 for tax-exempt.")]
        [Parameters(Max = "10", DefaultParam = null)]
        public decimal? SalesTaxAmount { get; set; }

        /// <summary>
        /// Gets or sets the commercial card customer code
        /// </summary>
        [DataMember(Name = "commercialCardCustomerCode", IsRequired = false)]
        [Description("The commercial card customer code for the transaction. This is for Level II.")]
        [Parameters(Max = "40", DefaultParam = "")]
        public string CommercialCardCustomerCode { get; set; }

        /// <summary>
        ///     Recurring PaymentType,Intent of why the credentials are being stored.
        /// </summary>
        [DataMember(Name = "recurringPaymentType", IsRequired = false)]
        [Description("Recurring PaymentType,Intent of why the credentials are being stored.")]
        [ApiAllowableValues("RecurringPaymentType", typeof(RecurringPaymentType))]
        [Parameters(Max = "32", DefaultParam = "")]
        public RecurringPaymentType? RecurringPaymentType { get; set; }

        /// <summary>
        ///     Submission Type.
        /// </summary>
        [DataMember(Name = "submissionType", IsRequired = false)]
        [Description("SubmissionType,Initial vs Subsequent Transaction.")]
        [ApiAllowableValues("SubmissionType", typeof(SubmissionType))]
        [Parameters(Max = "32", DefaultParam = "")]
        public SubmissionType? SubmissionType { get; set; }

        /// <summary>
        ///     Additional identifying values Returned by Express Gateway in a previous transaction.
        /// </summary>
        [DataMember(Name = "networkTransactionID", IsRequired = false)]
        [Description("The card brand specific transaction ID that should be stored by the integrator.")]
        [Parameters(Max = "40", DefaultParam = "")]
        public string NetworkTransactionID { get; set; }

        /// <summary>
        /// Healthcare containing all of the healthcare amounts
        /// </summary>
        [DataMember(Name = "healthcare", IsRequired = false)]
        [Description("The healthcare section that contains all applicable healthcare-qualified amounts. <a href='../help/kb/healthcare.html'>more&raquo;</a>")]
        [Parameters(Max = "", DefaultParam = "")]
        public Healthcare Healthcare { get; set; }

        /// <summary>
        /// Gets or sets the lodging parameters to be passed into a lodging authorization
        /// </summary>
        [DataMember(Name = "lodging")]
        [Description("The lodging parameters to be passed in for a lodging transaction. <a href='../help/kb/lodging.html'>more&raquo;</a>")]
        [Parameters(Max = "", DefaultParam = "")]
        public LodgingAuthorization Lodging { get; set; }

        /// <summary>
        /// Gets or sets the auto rental parameters to be passed into an auto rental authorization
        /// </summary>
        [DataMember(Name = "autoRental")]
        [Description("The auto rental parameters to be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>")]
        [Parameters(Max = "", DefaultParam = "")]
        public AutoRentalBasic AutoRental { get; set; }

        /// <summary>
        ///     Invokes manual card entry.
        /// </summary>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description(" Invokes manual card entry.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool InvokeManualEntry { get; set; }

        /// <summary>
        ///     Display the transaction amount during card read.
        /// </summary>
        [DataMember(Name = "displayTransactionAmount", IsRequired = false)]
        [Description("Display the transaction amount during card read.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool DisplayTransactionAmount { get; set; }

        /// <summary>
        /// Flag indicating desire to process authorization as QuickChip (i.e. - Pre-Read has been previously performed)
        /// See more on QuickChip <a href='..\help\kb\QuickChipConfiguration.html'>here&raquo;</a>.
        /// </summary>
        [DataMember(Name = "quickChip", IsRequired = false)]
        [Description("Flag indicating desire to process authorization as QuickChip (i.e. - Pre-Read has been previously performed) <a href='..\\help\\kb\\QuickChipConfiguration.html'>more&raquo;</a>.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool QuickChip { get; set; }
     
        /// <summary>
        /// Flag indicating desire to process authorization as PreRead (i.e. - do ONLY Pre-Read operations, then expecting next endpoint call to be QuickChip)
        /// See more on QuickChip <a href='..\help\kb\QuickChipConfiguration.html'>here&raquo;</a>.
        /// </summary>
        [DataMember(Name = "preRead", IsRequired = false)]
        [Description("Flag indicating desire to process authorization as PreRead (i.e. - do ONLY Pre-Read operations, then expecting next endpoint call to be QuickChip) <a href='..\\help\\kb\\QuickChipConfiguration.html'>more&raquo;</a>.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool PreRead { get; set; }
        
        /// <summary>
        /// The id of the pre-read to perform with this auth
        /// </summary>
        [DataMember(Name = "preReadId", IsRequired = false)]
        [Description("A unique ID for this request. This value should be a GUID.<a href='..\\help\\kb\\QuickChipWithPreReadId.html'>more&raquo;</a>.")]
        [Parameters(Max = "32", DefaultParam = "")]
        public Guid PreReadId { get; set; }

        /// <summary>
        ///     Non Financial Card read Expected.  Unattended Only
        /// </summary>
		[DataMember(Name = "nonFinancialExpected", IsRequired = false)]
        [Description("Non Financial Card read Expected. Only supported on unattended devices.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool NonFinancialExpected { get; set; }

        // This restores the default when a client explicitly sends "configuration": null and so
        // overwrites the instance the constructor made. Call it before reading Configuration
        // members. It leaves an existing instance untouched, so calling it more than once is
        // harmless.
        public void SetConfigurationIfNull()
        {
            // Only a null value is replaced. A configuration the client supplied, even one with
            // every field empty, is kept as sent.
            if (Configuration == null)
                Configuration = new AuthorizationRequestConfiguration();
        }

        /// <summary>
        ///     TokenType.
        /// </summary>
        [DataMember(Name = "getToken", IsRequired = false)]
        [Description("To retrieve Token in the transaction. <a href='../help/kb/GetToken.html'>more&raquo;</a>")]
        [ApiAllowableValues("GetTokenType", "OmniToken")]
        [Parameters(Max = "20", DefaultParam = "")]
        public string GetTokenType { get; set; }

        /// <summary>
        ///     Invokes CSC entry.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [ApiAllowableValues("IsCscSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsCscSupported { get; set; }

        /// <summary>
        /// Flag to support 'PreReadId feature in quick chip' transaction request.
        /// </summary>
        [DataMember(Name = "checkForPreReadId", IsRequired = false)]
        [Description("Flag to support 'PreReadId feature in quick chip' transaction request. This will take precedence over triPOS.config flag.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool? CheckForPreReadId
        {
            // The nullable bool keeps three states. Null means the request does not decide and the
            // triPOS.config flag applies, while true or false takes precedence over that flag as
            // the Description states.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the credit surcharge amount.
        /// This amount is added to the TotalAmount before the cardholder is charged
        /// </summary>
        [DataMember(Name = "creditSurchargeAmount", IsRequired = false)]
        [Description("The credit surcharge amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged. <a href='../help/kb/creditSurchargeAmount.html'>more&raquo;</a>")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal CreditSurchargeAmount { get; set; }
    }
}
