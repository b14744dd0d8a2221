/*
 * Request model for a card sale on a lane. Besides the transaction amount, it carries optional
 * tip, cashback, convenience fee, surcharge and sales tax amounts, store-and-forward controls and
 * stored-credential fields. It also holds EBT, healthcare, lodging, auto rental, fleet, currency,
 * token and gift card details, QuickChip and pre-read flags, and a configuration section whose
 * values override configured defaults. The constructor starts Action as an empty string and
 * Configuration as a new object. SetConfigurationIfNull and SetLodgingDefaults fill in a
 * configuration object and a lodging charge-detail array when those are null, so code that reads
 * them later does not meet a null.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    // The class implements the lane-locking, healthcare, store-and-forward, lodging and
    // has-configuration request interfaces, so code written against any of these can take a sale;
    // the route attribute maps POST /v1/sale to this model.
    [DataContract(Name = "saleRequest")]
    [TriPosRoute("/v1/sale", "POST", "sale", Summary = "Creates a new card sale based on the passed in amounts.",
    Notes = "Review this document for information on requiring the PIN pad to prompt for the cardholder to accept the <a href='../help/kb/convenienceFeeAmount.html'>convenienceFeeAmount.</a> Additionally, this endpoint supports QuickChip/PreRead functionality. See <a href='../help/kb/QuickChipConfiguration.html'> QuickChip/PreRead documentation</a> for more information.",
    ExpressMethods = "CreditCardSale, DebitCardSale, GiftCardSale")]
    [ApiResponse(System.Net.HttpStatusCode.InternalServerError, "1) Returned if action is store or forward and if an error occurs while saving the sale to the database. 2) Returned if action is store or forward and if the stored message cannot be deserialized into the original stored object. 3) Returned if action is store or forward and if the stored message content is blank. 4) Returned if action is store or forward and if triPOS is unable to pull the stored record from the database.")]
    [ApiResponse(System.Net.HttpStatusCode.NotFound, @"Returned if action is store or forward and if the given requestIdToForward cannot be found in the database.")]
    [ApiResponse(System.Net.HttpStatusCode.BadRequest, "1) Returned if action is forward and if the requestIdToForward is missing or is not a valid GUID. 2) Returned if client sends in all 5 of the healthcare values as positive values. 3) Returned if any healthcare field has a negative value. 4) Returned if healthcare Total field is less than sum of the other healthcare fields. 5) Returned if action is store and the customer swipes a healthcare card. 6) Returned if MarketCode is not HotelLodging but the request includes lodging parameters on a valid lodging request. 7) Returned if the lodging checkInDate or checkOutDate is not in the ISO 8601 format of YYYY-MM-DD on a valid lodging request. 8) Returned if the lodging roomAmount is less than 0.00 on a valid lodging request. 9) Returned if the lodging duration is less than 0 on a valid lodging request. 10) Returned if the cashbackOptions maximumAmount is either not provided, or is not an integer greater than zero. 11) Returned if the cashbackOptions amountIncrement is not an integer greater than zero. If it is not provided, it will default to 1.")]
    [ApiResponse(System.Net.HttpStatusCode.Unauthorized, @"Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class SaleRequest : LaneRequest, IReturn<SaleResponse>, ILaneLockingRequest, IHealthcareRequest, IStoreForwardRequest, ILodgingRequest, IHasConfigurationRequest
    {
        // Base construction runs first, and then the sale-specific defaults below are applied on
        // top.
        public SaleRequest()
            : base()
        {
            // An empty string rather than null, so comparisons against 'store' or 'forward' need
            // no null check when the field is omitted.
            this.Action = string.Empty;
            // A fresh configuration object means an empty override section is present by default;
            // SetConfigurationIfNull restores one if it is later set to null.
            this.Configuration = new SaleRequestConfiguration();
        }

        // Action is free text; the Max of 16 and the store/forward values are documented limits
        // only, since nothing in this class checks them.
        [DataMember(Name = "action")]
        [Description("The action to perform with the sale. This can either be 'store' or 'forward'.")]
        [ApiMember(DataType = "string", IsRequired = false, Name = "action", Description = "The action to perform with the sale. This can either be 'store' or 'forward'. More information on <a href='../help/kb/storeForward.html'>Store and Forward</a> here.", ParameterType = "query")]
        [Parameters(Max = "16", DefaultParam = "")]
        public string Action { get; set; }

        // A Guid cannot be null, so an omitted requestIdToForward reads as Guid.Empty, the same
        // value as an explicitly empty GUID.
        [DataMember(Name = "requestIdToForward")]
        [Description("The request ID of the stored transaction to forward.")]
        [ApiMember(DataType = "string", IsRequired = false, Name = "requestIdToForward", Description = "The request ID of the stored transaction to forward.", ParameterType = "query")]
        [Parameters(Max = "36", DefaultParam = "")]
        public Guid RequestIdToForward { get; set; }

        // Optional cardholder address; it stays null when the client sends none, since the
        // constructor does not create one.
        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        public Address Address { get; set; }

        // Typed as the sale-specific configuration, so the override fields available here are the
        // ones that type defines; the constructor populates it, unlike the other nested sections.
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public SaleRequestConfiguration Configuration { get; set; }

        // Decimal amounts like this one default to 0 when omitted, so a missing cashback and an
        // explicit 0.00 are the same value.
        [DataMember(Name = "requestedCashbackAmount", IsRequired = false)]
        [Description("The requested cashback amount of the transaction. If the card used is cashback capable, this amount will be added to the total amount of the transaction. If the card is not cashback capable, the transaction will decline. More information on <a href='../help/kb/requestedCashbackAmount.html'>RequestedCashbackAmount</a> here.")]
        [Parameters(Max = "12", DefaultParam = "")]
        public decimal RequestedCashbackAmount { get; set; }

        // Like tip and surcharge, the convenience fee is a separate decimal; this model stores it
        // but does no adding to any total itself.
        [DataMember(Name = "convenienceFeeAmount", IsRequired = false)]
        [Description("The convenience fee amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged. <a href='../help/kb/convenienceFeeAmount.html'>more&raquo;</a>")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal ConvenienceFeeAmount { get; set; }

        [DataMember(Name = "tipAmount", IsRequired = false)]
        [Description("The tip amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged.")]
        [Parameters(Max = "12", DefaultParam = "0.00")]
        public decimal TipAmount { get; set; }

        // TransactionAmount is a string while the other amounts are decimals, so its text is held
        // exactly as sent; nothing in this class parses or range-checks it.
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public string TransactionAmount { get; set; }

        // Nullable, so an absent sales tax stays null and differs from an explicit 0.00, which the
        // description ties to a tax-exempt sale.
        [DataMember(Name = "salesTaxAmount", IsRequired = false)]
        [Description("The amount of sales tax for the transaction. This is for Level II, submit amount for tax or 0.00 for tax-exempt.")]
        [Parameters(Max = "10", DefaultParam = null)]
        public decimal? SalesTaxAmount { get; set; }

        // Plain text of up to 40 characters according to its Parameters attribute; the length is
        // not enforced in this class.
        [DataMember(Name = "commercialCardCustomerCode", IsRequired = false)]
        [Description("The commercial card customer code for the transaction. This is for Level II.")]
        [Parameters(Max = "40", DefaultParam = "")]
        public string CommercialCardCustomerCode { get; set; }

        // A nullable enum: when omitted it stays null instead of defaulting to the enum's zero
        // value, so 'not sent' is distinguishable from any real recurring type.
        [DataMember(Name = "recurringPaymentType", IsRequired = false)]
        [Description("Intent of why the credentials are being stored.")]
        [Parameters(Max = "32", DefaultParam = "")]
        [ApiAllowableValues("RecurringPaymentType", typeof(RecurringPaymentType))]
        public RecurringPaymentType? RecurringPaymentType { get; set; }

        // Nullable for the same reason as RecurringPaymentType.
        [DataMember(Name = "submissionType", IsRequired = false)]
        [Description("Initial vs Subsequent Transaction.")]
        [Parameters(Max = "32", DefaultParam = "")]
        [ApiAllowableValues("SubmissionType", typeof(SubmissionType))]
        public SubmissionType? SubmissionType { get; set; }

        // Held as opaque text; nothing in this class validates its format or its 40-character
        // limit.
        [Description("The card brand specific transaction ID that should be stored by the integrator.")]
        [DataMember(Name = "networkTransactionID", IsRequired = false)]
        [Parameters(Max = "40", DefaultParam = "")]
        public string NetworkTransactionID { get; set; }

        // Nullable, so null means the client sent no EBT type.
        [Description("EbtType may be FoodStamp or CashBenefit")]
        [DataMember(Name = "ebtType", IsRequired = false)]
        [Parameters(Max = "16", DefaultParam = "")]
        [ApiAllowableValues("EbtTypeSelection", typeof(EbtTypeSelection))]
        public EbtTypeSelection? EbtType { get; set; }

        // A decimal, so omitted and 0 are the same value; the description ties it to EBT food
        // stamp sales.
        [Description("If POS app sends FoodStampAmount, then replace OriginalAmount with FoodStampAmount for EBT FoodStamp transactions")]
        [DataMember(Name = "foodStampAmount", IsRequired = false)]
        [Parameters(Max = "12", DefaultParam = "")]
        public decimal FoodStampAmount { get; set; }

        // Although it describes a flag, this is a string, so the documented values are the texts
        // 'true' and 'false'.
        [DataMember(Name = "pinlessPosConversionIndicator", IsRequired = false)]
        [ApiAllowableValues("PinlessPosConversionIndicator", "false (Do not request PINless Debit Conversion)", "true (Request PINless Debit Conversion if possible)")]
        [Description("Flag indicating desire to convert Credit card Sale transaction to a PINless Debit Card transaction. <a href='../help/kb/PinlessDebitConversion.html'>more&raquo;</a>")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string PinlessPosConversionIndicator { get; set; }

        // The healthcare, lodging and auto rental sections are nested objects that stay null when
        // absent; SetLodgingDefaults below relies on Lodging being null in that case.
        [DataMember(Name = "healthcare", IsRequired = false)]
        [Description("The healthcare section that contains all applicable healthcare-qualified amounts. <a href='../help/kb/healthcare.html'>more&raquo;</a>")]
        public Healthcare Healthcare { get; set; }

        [DataMember(Name = "lodging")]
        [Description("The lodging parameters to be passed in for a lodging transaction. <a href='../help/kb/lodging.html'>more&raquo;</a>")]
        public LodgingTransactionCompletion Lodging { get; set; }

        [DataMember(Name = "autoRental")]
        [Description("The auto rental parameters to be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>")]
        public AutoRental AutoRental { get; set; }

        // A one-character string whose documented values are 0, 1 and 2; a missing or empty value
        // is listed as equivalent to 0.
        [DataMember(Name = "estimatedAmountIndicator", IsRequired = false)]
        [Description("The EstimatedAmountIndicator can be used by merchants/integrators to define the TransactionAmount submitted to Express either as an Estimated Amount (i.e. amount to charge cardholder may change) or a Final Amount (i.e. amount to charge cardholder will not change).  It will be a 1-character request field supporting the following request settings:")]
        [ApiAllowableValues("EstimatedAmountIndicator", " (0 or empty/missing) = Default/Unknown", "1 = Estimated Amount", "2 = Final Amount")]
        [Parameters(Max = "1", DefaultParam = "0")]
        public string EstimatedAmountIndicator { get; set; }

        // StoreCard stays null unless the client sends that section.
        [DataMember(Name = "storeCard", IsRequired = false)]
        [Description("Information necessary to process a StoreCard transaction.")]
        public StoreCard StoreCard { get; set; }


        // These boolean options default to false when omitted, which matches their DefaultParam
        // values.
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Parameters(Max = "5", DefaultParam = "false")]
        [Description("Invoke manual entry card read.")]
        public bool InvokeManualEntry { get; set; }

        [DataMember(Name = "displayTransactionAmount", IsRequired = false)]
        [Parameters(Max = "5", DefaultParam = "false")]
        [Description("Display the transaction amount during card read.")]
        public bool DisplayTransactionAmount { get; set; }

        // Documented for unattended devices only; this class does not check the device type.
        [DataMember(Name = "nonFinancialExpected", IsRequired = false)]
        [Parameters(Max = "5", DefaultParam = "false")]
        [Description("Non Financial Card read Expected. Only supported on unattended devices.")]
        public bool NonFinancialExpected { get; set; }

        // According to their descriptions, a sale with PreRead set does only the pre-read step,
        // and a following sale with QuickChip set, optionally carrying PreReadId, completes it.
        [DataMember(Name = "quickChip", IsRequired = false)]
        [Parameters(Max = "5", DefaultParam = "false")]
        [Description("Flag indicating desire to process sale as QuickChip (i.e. - Pre-Read has been previously performed) <a href='..\\help\\kb\\QuickChipConfiguration.html'>more&raquo;</a>.")]
        public bool QuickChip { get; set; }

        [DataMember(Name = "preRead", IsRequired = false)]
        [Description("Flag indicating desire to process sale as PreRead (i.e. - do ONLY Pre-Read operations, then expecting next endpoint call to be QuickChip) <a href='..\\help\\kb\\QuickChipConfiguration.html'>more&raquo;</a>.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool PreRead { get; set; }

        // A Guid, so a missing preReadId reads as Guid.Empty rather than null.
        [DataMember(Name = "preReadId", IsRequired = false)]
        [Description("The preReadId returned in the pre-read response. This value should be a GUID.<a href='..\\help\\kb\\QuickChipWithPreReadId.html'>more&raquo;</a>.")]
        [Parameters(Max = "32", DefaultParam = "")]
        public Guid PreReadId { get; set; }

        // This acts only when a Lodging section was sent. With Lodging null nothing changes; with
        // Lodging present but no ExtraChargesDetail, a one-element array is created.
        public void SetLodgingDefaults()
        {
            if (this.Lodging != null)
            {
                if (this.Lodging.ExtraChargesDetail == null)
                {
                    // The array gets length 1, but its one slot is not filled here, so it holds
                    // the element type's default value; anything that reads that element must
                    // allow for it.
                    this.Lodging.ExtraChargesDetail = new LodgingExtraChargesDetail[1];
                }
            }
        }

        // Restores a default SaleRequestConfiguration when Configuration is null and leaves any
        // existing one, including its overrides, untouched; calling it twice has the same effect
        // as calling it once.
        public void SetConfigurationIfNull()
        {
            // Only null is replaced, so an empty but non-null configuration is kept as is.
            if (Configuration == null)
            {
                this.Configuration = new SaleRequestConfiguration();
            }
        }
        /// <summary>
        /// Gets or sets the currency code.
        /// </summary>
        /// <value>
        /// The currency code.
        /// </value>
        [DataMember(Name = "currencyCode", IsRequired = false)]
        [Description("The currency code used in the transaction.")]
        [ApiAllowableValues("CurrencyCode", typeof(CurrencyCode))]
        [Parameters(Max = "4", DefaultParam = "Usd")]
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Gets or sets the type of the get token.
        /// </summary>
        /// <value>
        /// The type of the get token.
        /// </value>
        [DataMember(Name = "getToken", IsRequired = false)]
        [Description("To retrieve Token in the transaction. <a href='../help/kb/GetToken.html'>more&raquo;</a>")]
        [ApiAllowableValues("GetTokenType", "OmniToken")]
        [Parameters(Max = "20", DefaultParam = "")]
        public string GetTokenType { get; set; }

        /// <summary>
        /// Gets or sets the is CSC supported.
        /// </summary>
        /// <value>
        /// The is CSC supported.
        /// </value>

        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [ApiAllowableValues("IsCscSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsCscSupported { get; set; }

        /// <summary>
        /// Gets or sets the gift program type.
        /// </summary>
        /// <value>
        /// The gift program type.
        /// </value>
        [DataMember(Name = "giftProgramType", IsRequired = false)]
        [Description("This field is for Valutec gift/loyalty card type. The value 0 is for gift and 1 for loyalty")]
        [ApiAllowableValues("GiftProgramType", "0", "1")]
        [Parameters(Max = "1", DefaultParam = "0")]
        public GiftProgramTypes GiftProgramType { get; set; }

        /// <summary>
        /// Gets or sets the gift card program.
        /// </summary>
        /// <value>
        /// The gift card program.
        /// </value>
        [DataMember(Name = "giftCardProgram", IsRequired = false)]
        [Description("This field is for Valutec gift/loyalty card program. <br>'01' = Original Gift Card Program <br>'02' = Promotional Gift Card Program <br>'03' = Original Combo Card Program <br>'04' = Auto Rewards LPR Card Program <br>'05' = Original Loyalty Card Program")]
        [ApiAllowableValues("GiftCardProgram", "01", "02", "03", "04", "05")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string GiftCardProgram { get; set; }

        /// <summary>
        /// Gets or sets the check for pre read identifier.
        /// </summary>
        /// <value>
        /// The check for pre read identifier.
        /// </value>
        [Description("Flag to support 'PreReadId feature in quick chip' transaction request. This will take precedence over triPOS.config flag.")]
        [Parameters(Max = "5", DefaultParam = "")]
        [DataMember(Name = "checkForPreReadId", IsRequired = false)]
        public bool? CheckForPreReadId { get; set; }

        /// <summary>
        /// Gets or sets the credit surcharge amount.
        /// </summary>
        /// <value>
        /// The credit surcharge amount.
        /// </value>
        [DataMember(Name = "creditSurchargeAmount", IsRequired = false)]
        [Description("The credit surcharge amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged. <a href='../help/kb/creditSurchargeAmount.html'>more&raquo;</a>")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal CreditSurchargeAmount { get; set; }

        /// <summary>
        /// Gets or sets the fleet.
        /// </summary>
        /// <value>
        /// The fleet.
        /// </value>
        [DataMember(Name = "fleet", IsRequired = false)]
        [Description("The fleet section that contains all applicable fleet. <a href='../help/kb/fleet.html'>more&raquo;</a>")]
        public Fleet Fleet { get; set; }
    }
}
