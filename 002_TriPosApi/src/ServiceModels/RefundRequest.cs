/*
 * Describes the body and query of a card refund for a lane, posted to /v1/refund or to the
 * deprecated /v1/credit. Beyond amounts and cardholder data, it carries the store-and-forward
 * action, QuickChip and PreRead flags, token, gift and fleet options, and a per-request
 * configuration whose values override triPOS.config. The constructor and SetConfigurationIfNull
 * keep Configuration non-null, so later code can read overrides directly. The class opts into lane
 * locking, store-and-forward and configuration handling through the interfaces it implements.
 */
using System;
using System.Runtime.Serialization;
using System.Net;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using ServiceStack;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using TriPos.Shared.Models;
using ServiceStack.DataAnnotations;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Both routes map to this class under the same operation name, so /v1/credit takes the same
    /// request as /v1/refund; ExpressMethods lists the credit, gift and debit operations this
    /// request can become.
    /// </summary>
    [DataContract(Name = "refundRequest")]
    [TriPosRoute("/v1/refund", "POST", "refund", ExpressMethods = "CreditCardCredit, GiftCardCredit, DebitCardReturn", Summary = "Creates a new card refund based on the passed in parameters", Notes = "Creates a new card refund based on the passed in parameters. <a href='../help/kb/refund.html'>More&raquo;</a>  " +
                                                                                                                                                       "Additionally, this endpoint supports QuickChip/PreRead functionality. See <a href='../help/kb/QuickChipConfiguration.html'> QuickChip/PreRead documentation</a> for more information.")]
    [TriPosRoute("/v1/credit", "POST", "refund", ExpressMethods = "CreditCardCredit, GiftCardCredit, DebitCardReturn", Summary = "[Deprecated] Use /v1/refund instead")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class RefundRequest : LaneRequest, IReturn<RefundResponse>, ILaneLockingRequest, IStoreForwardRequest, IHasConfigurationRequest
    {
        /// <summary>
        /// Starts with an empty configuration and an empty action, so neither is null when the
        /// client omits the field.
        /// </summary>
        public RefundRequest()
        {
            Configuration = new RefundRequestConfiguration();
            Action = string.Empty;
        }

        /// <summary>
        /// Read from the query string; the documented values are 'store' and 'forward', and the
        /// default is the empty string.
        /// </summary>
        [DataMember(Name = "action")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "action",
            Description = "The action to perform with the refund. This can either be 'store' or 'forward'. More information on <a href='../help/kb/storeForward.html'>Store and Forward</a> here.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "16", DefaultParam = "")]
        [Description("The action to perform with the refund. This can either be 'store' or 'forward'.")]
        public string Action { get; set; }

        /// <summary>
        /// A Guid, so when it is omitted it holds Guid.Empty rather than null; it is described as
        /// the ID of a stored transaction to forward, and the 36-character limit matches a
        /// hyphenated Guid.
        /// </summary>
        [DataMember(Name = "requestIdToForward")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "requestIdToForward",
            Description = "The request ID of the stored transaction to forward.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "36", DefaultParam = "")]
        [Description("The request ID of the stored transaction to forward.")]
        public Guid RequestIdToForward { get; set; }

        /// <summary>
        /// If this ends up null, SetConfigurationIfNull restores an empty instance.
        /// </summary>
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public RefundRequestConfiguration Configuration { get; set; }

        /// <summary>
        /// A decimal that stays 0 when omitted, unlike TransactionAmount, which is kept as text.
        /// </summary>
        [DataMember(Name = "convenienceFeeAmount")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "10", DefaultParam = "0.00")]
        [Description("The convenience fee amount.")]
        public decimal ConvenienceFeeAmount { get; set; }

        /// <summary>
        /// The only member of this request marked IsRequired; it is kept as a string such as
        /// '25.00', with a documented default of 0.00 and a ten-character limit.
        /// </summary>
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [TriPos.SelfHostService.swagger.Parameters(Max = "10", DefaultParam = "0.00")]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        public string TransactionAmount { get; set; }

        /// <summary>
        /// Nullable, so an absent tax amount can be told apart from 0.00, which the description
        /// reserves for tax-exempt sales.
        /// </summary>
        [DataMember(Name = "salesTaxAmount", IsRequired = false)]
        [TriPos.SelfHostService.swagger.Parameters(Max = "10", DefaultParam = null)]
        [Description("The amount of sales tax for the transaction. This is for Level II, submit amount for tax or 0.00 for tax-exempt.")]
        public decimal? SalesTaxAmount { get; set; }

        [DataMember(Name = "commercialCardCustomerCode", IsRequired = false)]
        [TriPos.SelfHostService.swagger.Parameters(Max = "40", DefaultParam = "")]
        [Description("The commercial card customer code for the transaction. This is for Level II.")]
        public string CommercialCardCustomerCode { get; set; }

        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        public Address Address { get; set; }

        [DataMember(Name = "storeCard", IsRequired = false)]
        [Description("Information necessary to process a StoreCard transaction.")]
        public StoreCard StoreCard { get; set; }

        [DataMember(Name = "lodging")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "", DefaultParam = "")]
        [Description("The lodging parameters to be passed in for a lodging transaction. <a href='../help/kb/lodging.html'>more&raquo;</a>")]
        public LodgingAuthorization Lodging { get; set; }

        [DataMember(Name = "autoRental")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "", DefaultParam = "")]
        [Description("The auto rental parameters to be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>")]
        public AutoRentalBasic AutoRental { get; set; }

        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description(" Invokes manual card entry.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "false")]
        public bool InvokeManualEntry { get; set; }

        [DataMember(Name = "displayTransactionAmount", IsRequired = false)]
        [Description("Display the transaction amount during card read.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "false")]
        public bool DisplayTransactionAmount { get; set; }

        [DataMember(Name = "quickChip", IsRequired = false)]
        [Description("Flag indicating desire to process refund as QuickChip (i.e. - Pre-Read has been previously performed) <a href='..\\help\\kb\\QuickChipConfiguration.html'>more&raquo;</a>.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "false")]
        public bool QuickChip { get; set; }

        /// <summary>
        /// Token retrieval is requested by naming a token type; OmniToken is the only value listed
        /// as allowed.
        /// </summary>
        [DataMember(Name = "getToken", IsRequired = false)]
        [Description("To retrieve Token in the transaction. <a href='../help/kb/GetToken.html'>more&raquo;</a>")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "20", DefaultParam = "")]
        [ApiAllowableValues("GetTokenType", "OmniToken")]
        public string GetTokenType { get; set; }

        /// <summary>
        /// PreRead and QuickChip form a pair: a PreRead call only reads the card, and a following
        /// QuickChip call completes the refund.
        /// </summary>
        [DataMember(Name = "preRead", IsRequired = false)]
        [Description("Flag indicating desire to process refund as PreRead (i.e. - do ONLY Pre-Read operations, then expecting next endpoint call to be QuickChip) <a href='..\\help\\kb\\QuickChipConfiguration.html'>more&raquo;</a>.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "false")]
        public bool PreRead { get; set; }

        /// <summary>
        /// Left as Guid.Empty when not supplied; its 32-character limit fits a Guid written without
        /// hyphens.
        /// </summary>
        [TriPos.SelfHostService.swagger.Parameters(Max = "32", DefaultParam = "")]
        [Description("The preReadId returned in the pre-read response. This value should be a GUID.<a href='..\\help\\kb\\QuickChipWithPreReadId.html'>more&raquo;</a>.")]
        [DataMember(Name = "preReadId", IsRequired = false)]
        public Guid PreReadId { get; set; }

        /// <summary>
        /// Creates a default configuration only when none is set, leaving any overrides from the
        /// client untouched; callers can then read Configuration without a null check.
        /// </summary>
        public void SetConfigurationIfNull()
        {
            if (Configuration == null)
            {
                Configuration = new RefundRequestConfiguration();
            }
        }

        /// <summary>
        /// Declared as a string while documented as bool, so the raw text arrives unparsed.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [ApiAllowableValues("IsCscSupported", typeof(bool))]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "false")]
        public string IsCscSupported { get; set; }

        /// <summary>
        /// An enum whose documented values select gift (0) or loyalty (1), with 0 as the default.
        /// </summary>
        [DataMember(Name = "giftProgramType", IsRequired = false)]
        [Description("This field is for Valutec gift/loyalty card type. The value 0 is for gift and 1 for loyalty")]
        [ApiAllowableValues("GiftProgramType", "0", "1")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "1", DefaultParam = "0")]
        public GiftProgramTypes GiftProgramType { get; set; }

        /// <summary>
        /// A two-character program code from 01 to 05, as listed in the description.
        /// </summary>
        [DataMember(Name = "giftCardProgram", IsRequired = false)]
        [Description("This field is for Valutec gift/loyalty card program. <br>'01' = Original Gift Card Program " +
                                                                            "<br>'02' = Promotional Gift Card Program " +
                                                                            "<br>'03' = Original Combo Card Program " +
                                                                            "<br>'04' = Auto Rewards LPR Card Program " +
                                                                            "<br>'05' = Original Loyalty Card Program")]
        [ApiAllowableValues("GiftCardProgram", "01", "02", "03", "04", "05")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "2", DefaultParam = "")]
        public string GiftCardProgram { get; set; }

        /// <summary>
        /// Also text, documented as 'false' to decline and 'true' to request conversion to PINless
        /// debit.
        /// </summary>
        [DataMember(Name = "pinlessPosConversionIndicator", IsRequired = false)]
        [ApiAllowableValues("PinlessPosConversionIndicator", "false (Do not request PINless Debit Conversion)", "true (Request PINless Debit Conversion if possible)")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "false")]
        [Description("Flag indicating desire to convert Credit card Refund transaction to a PINless Debit Card transaction. <a href='../help/kb/PinlessDebitConversion.html'>more&raquo;</a>")]
        public string PinlessPosConversionIndicator { get; set; }

        /// <summary>
        /// Nullable, so an unset value can defer to the triPOS.config flag, while an explicit true
        /// or false here takes precedence over it.
        /// </summary>
        [DataMember(Name = "checkForPreReadId", IsRequired = false)]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "")]
        [Description("Flag to support 'PreReadId feature in quick chip' transaction request. This will take precedence over triPOS.config flag.")]
        public bool? CheckForPreReadId { get; set; }

        [DataMember(Name = "fleet", IsRequired = false)]
        [Description("The fleet section that contains all applicable fleet. <a href='../help/kb/fleet.html'>more&raquo;</a>")]
        public Fleet Fleet { get; set; }
    }
}
