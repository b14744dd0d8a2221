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
    /// Request a new credit card force
    /// </summary>
    [DataContract(Name = "forceCreditRequest")]
    [TriPosRoute("/v1/force/credit", "POST", "forceCredit",
        ExpressMethods = "CreditCardForce",
        Notes = "This endpoint supports QuickChip/PreRead functionality. See <a href='../help/kb/QuickChipConfiguration.html'> QuickChip/PreRead documentation</a> for more information.",
        Summary = "Creates a new credit card force based on the passed in amounts")]
    [ApiResponse(System.Net.HttpStatusCode.BadRequest, "1) Returned if MarketCode is not HotelLodging but the request includes lodging parameters on a valid lodging request. 2) Returned if the lodging checkInDate or checkOutDate is not in the ISO 8601 format of YYYY-MM-DD on a valid lodging request. 3) Returned if the lodging roomAmount is less than 0.00 on a valid lodging request. 4) Returned if the lodging duration is less than 0 on a valid lodging request.")]
    [ApiResponse(System.Net.HttpStatusCode.Unauthorized,
        "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class ForceCreditRequest : LaneRequest, IReturn<CreditCardForceResponse>, ILaneLockingRequest, IHasConfigurationRequest, ILodgingRequest
    {
        /// <summary>
        /// Only Configuration gets a default here. Unlike AuthorizationRequest, there is no
        /// Healthcare and no Action, and Lodging, Address and AutoRental stay null until the client
        /// sends them.
        /// </summary>
        public ForceCreditRequest()
        {
            // An omitted "configuration" section still gives an empty override object, so unset
            // values fall back to triPOS.config. An explicit null from the client is handled by
            // SetConfigurationIfNull.
            Configuration = new ForceCreditRequestConfiguration();
        }

        /// <summary>
        /// Gets or sets the approval number
        /// </summary>
        [DataMember(Name = "approvalNumber", IsRequired = true)]
        [Description("The approval number of a voice authorization")]
        [Parameters(Max = "30", DefaultParam = "")]
        public string ApprovalNumber { get; set; }

        /// <summary>
        /// Gets or sets the configuration of this force credit request
        /// </summary>
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public ForceCreditRequestConfiguration Configuration { get; set; }

        /// <summary>
        /// Gets or sets the transaction total amount to charge.
        /// This is the amount of funds to move on the card
        /// </summary>
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public string TransactionAmount { get; set; }

        /// <summary>
        /// Gets or sets the lodging parameters to be passed into a lodging transaction completion
        /// </summary>
        [DataMember(Name = "lodging")]
        [Description("The lodging parameters to be passed in for a lodging transaction. <a href='../help/kb/lodging.html'>more&raquo;</a>")]
        public LodgingTransactionCompletion Lodging { get; set; }
        
        /// <summary>
        /// Gets or sets the sales tax.
        /// </summary>
        [DataMember(Name = "salesTaxAmount", IsRequired = false)]
        [Description("The amount of sales tax for the transaction. This is for Level II, submit amount for tax or 0.00 for tax-exempt.")]
        [Parameters(Max = "10", DefaultParam = null)]
        public decimal? SalesTaxAmount { get; set; }

        /// <summary>
        /// Gets or sets the commercial cardholder customer code
        /// </summary>
        [DataMember(Name = "commercialCardCustomerCode", IsRequired = false)]
        [Description("The commercial card customer code for the transaction. This is for Level II.")]
        [Parameters(Max = "40", DefaultParam = "")]
        public string CommercialCardCustomerCode { get; set; }

        /// <summary>
        ///     Recurring PaymentType,Intent of why the credentials are being stored.
        /// </summary>
        [DataMember(Name = "recurringPaymentType", IsRequired = false)]
        [Description("Intent of why the credentials are being stored.")]
        [Parameters(Max = "32", DefaultParam = "")]
        [ApiAllowableValues("RecurringPaymentType", typeof(RecurringPaymentType))]
        public RecurringPaymentType? RecurringPaymentType { get; set; }

        /// <summary>
        ///     Submission Type.
        /// </summary>
        [DataMember(Name = "submissionType", IsRequired = false)]
        [Description("Specifies the type of transaction.")]
        [Parameters(Max = "32", DefaultParam = "")]
        [ApiAllowableValues("SubmissionType", typeof(SubmissionType))]
        public SubmissionType? SubmissionType { get; set; }

        /// <summary>
        ///     Additional identifying values Returned by Express Gateway in a previous transaction.
        /// </summary>
        [DataMember(Name = "networkTransactionID", IsRequired = false)]
        [Description("The card brand specific transaction ID that should be stored by the integrator.")]
        [Parameters(Max = "40", DefaultParam = "")]
        public string NetworkTransactionID { get; set; }

        /// <summary>
        /// Gets or sets the cardholder address.
        /// </summary>
        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        public Address Address { get; set; }

        /// <summary>
        /// Gets or sets the auto rental parameters to be passed into an auto rental transaction
        /// </summary>
        [DataMember(Name = "autoRental")]
        [Description("The auto rental parameters to be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>")]
        public AutoRental AutoRental { get; set; }

        /// <summary>
        /// Invokes manual card entry.
        /// </summary>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description(" Invokes manual card entry.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool InokeManualEntry { get; set; }

        /// <summary>
        ///     Display the transaction amount during card read.
        /// </summary>
        [DataMember(Name = "displayTransactionAmount", IsRequired = false)]
        [Description("Display the transaction amount during card read.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool DisplayTransactionAmount { get; set; }

        /// <summary>
        /// Flag indicating desire to process force credit as QuickChip (i.e. - Pre-Read has been previously performed).
        /// See more on QuickChip <a href='..\help\kb\QuickChipConfiguration.html'>here&raquo;</a>.
        /// </summary>
        [DataMember(Name = "quickChip", IsRequired = false)]
        [Description("Flag indicating desire to process force credit as QuickChip (i.e. - Pre-Read has been previously performed) <a href='..\\help\\kb\\QuickChipConfiguration.html'>more&raquo;</a>.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool QuickChip { get; set; }

        /// <summary>
        /// Flag indicating desire to process force credit as PreRead (i.e. - do ONLY Pre-Read operations, then expecting next endpoint call to be QuickChip)
        /// See more on QuickChip <a href='..\help\kb\QuickChipConfiguration.html'>here&raquo;</a>.
        /// </summary>
        [DataMember(Name = "preRead", IsRequired = false)]
        [Description("Flag indicating desire to process force credit as PreRead (i.e. - do ONLY Pre-Read operations, then expecting next endpoint call to be QuickChip) <a href='..\\help\\kb\\QuickChipConfiguration.html'>more&raquo;</a>.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool PreRead { get; set; }

        /// <summary>
        /// The PreReadId returned in the PreRead response
        /// </summary>
        [DataMember(Name = "preReadId", IsRequired = false)]
        [Description("The preReadId returned in the pre-read response. This value should be a GUID.<a href='..\\help\\kb\\QuickChipWithPreReadId.html'>more&raquo;</a>.")]
        [Parameters(Max = "32", DefaultParam = "")]
        public Guid PreReadId { get; set; }

        /// <summary>
        /// This does nothing when no lodging section was sent, so it never creates a Lodging
        /// object. When the client sent lodging data without extra-charge details, it only fills
        /// that gap.
        /// </summary>
        public void SetLodgingDefaults()
        {
            // Both checks are needed. The left-hand check avoids a NullReferenceException when
            // Lodging is absent. The right-hand check keeps an extra-charges array the client did
            // send.
            if (Lodging != null && Lodging.ExtraChargesDetail == null)
            {
                // The new array has exactly one slot, and that slot holds null rather than a
                // detail object. Code that walks the array must expect a null element, and Length
                // will be 1 rather than 0.
                Lodging.ExtraChargesDetail = new LodgingExtraChargesDetail[1];
            }
        }
        /// <summary>
        /// Call this before reading Configuration members, because a client can send
        /// "configuration": null and overwrite the instance the constructor made. An existing
        /// configuration is never replaced.
        /// </summary>
        public void SetConfigurationIfNull()
        {
            // Only a null value is swapped for a fresh instance, so a partial configuration from
            // the client keeps whatever it set.
            if (Configuration == null)
                Configuration = new ForceCreditRequestConfiguration();
        }

        /// <summary>
        ///     Invokes CSC Entry.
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
            // Null means the triPOS.config flag decides. An explicit true or false in the request
            // takes precedence over that flag.
            get;
            set;
        }
    }
}
