using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Request to refund an earlier sale; both routes bind to this same type, the first kept only
    /// for older callers.
    /// </summary>
    [DataContract(Name = "returnRequest")]
    [TriPosRoute("/v1/sale/{transactionId}/return/{paymentType}", "POST", "return", ExpressMethods = "CreditCardReturn, GiftCardReturn", Summary = "[Deprecated] Use /v1/return/{transactionId}/{paymentType} instead")]
    [TriPosRoute("/v1/return/{transactionId}/{paymentType}", "POST", "return",
        ExpressMethods = "CreditCardReturn, GiftCardReturn",
        Summary = "Creates a new card return based on the passed in parameters",
        Notes = "Creates a new card return based on the passed in parameters. <a href='../help/kb/return.html'>More&raquo;</a>")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class ReturnRequest : LaneRequest, IReturn<ReturnResponse>
    {
        /// <summary>
        /// Configuration is created up front so overrides can be read without a null check even
        /// when the body omits that section.
        /// </summary>
        public ReturnRequest()
        {
            Configuration = new ReturnRequestConfiguration();
        }

        /// <summary>
        /// Values set here take precedence over triPOS.config for this request only.
        /// </summary>
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public ReturnRequestConfiguration Configuration { get; set; }

        /// <summary>
        /// If this is a return, then we need to provide the payment account type/card type. (I.e., "Gift", "Debit", etc)
        /// </summary>
        [DataMember(Name = "paymentType", IsRequired = true)]
        [ApiMember(Name = "paymentType", ParameterType = "path", IsRequired = true, DataType = "string", Description = "The original payment type.")]
        [ApiAllowableValues("paymentType", "credit", "gift")]
        [Parameters(Max = "16")]
        public PaymentType PaymentType { get; set; }

        /// <summary>
        /// The total amount of the transaction. (Total amount includes sub amount, tax amount, tip amount, and shipping amount)
        /// </summary>
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// Correct Level 2 needs to be input to help track state (county, tax rates etc.)
        /// </summary>
        [DataMember(Name = "salesTaxAmount", IsRequired = false)]
        [Description("The amount of sales tax for the transaction. This is for Level II, submit amount for tax or 0.00 for tax-exempt.")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal SalesTaxAmount { get; set; }

        /// <summary>
        /// Used for a Level II transaction on a B card (corporate card)
        /// </summary>
        [DataMember(Name = "commercialCardCustomerCode", IsRequired = false)]
        [Description("The commercial card customer code for the transaction. This is for Level II.")]
        [Parameters(Max = "40")]
        public string CommercialCardCustomerCode { get; set; }

        /// <summary>
        /// This is a guid used to determine which transaction to return.  The
        /// transaction id that is returned with the response back from a sale 
        /// should be used. 
        /// </summary>
        [DataMember(Name = "transactionId", IsRequired = true)]
        [ApiMember(Name = "transactionId", ParameterType = "path", IsRequired = true, DataType = "string",
            Description = "The ID of a previous transaction.")]
        [Description("The ID of a previous transaction.")]
        [Parameters(Max = "19")]
        public string TransactionId { get; set; }

        /// <summary>
        /// The cardholder address information for the transaction
        /// </summary>
        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        public Address Address { get; set; }

        /// <summary>
        /// If a Card needs to be created before a sale, use this section to specify the details of that card. This might be done for recurring payments.
        /// </summary>
        [DataMember(Name = "storeCard", IsRequired = false)]
        [Description("Information necessary to process a StoreCard transaction.")]
        public StoreCard StoreCard { get; set; }

        /// <summary>
        /// Common lodging information used to help process as a lodging transaction. This section is required if the processor is Amex.
        /// Express Name: LodgingInfo
        /// </summary>
        [DataMember(Name = "lodging")]
        [Description(
            "The lodging parameters to be passed in for a lodging transaction. <a href='../help/kb/lodging.html'>more&raquo;</a>")]
        [Parameters]
        public LodgingAuthorization Lodging { get; set; }

        /// <summary>
        /// Common auto rental information used to help process as an auto rental  transaction. This should be null if not an auto rental transaction.
        /// </summary>
        [DataMember(Name = "autoRental")]
        [Description(
            "The auto rental parameters to be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>")]
        [Parameters]
        public AutoRentalBasic AutoRental { get; set; }

        /// <summary>
        /// This field is for Valutec gift/loyalty card type. The value 0 is for gift and 1 for loyalty
        /// </summary>
        [DataMember(Name = "giftProgramType", IsRequired = false)]
        [Description("This field is for Valutec gift/loyalty card type. The value 0 is for gift and 1 for loyalty")]
        [ApiAllowableValues("GiftProgramType", "0", "1")]
        [Parameters(Max = "1", DefaultParam = "0")]
        public GiftProgramTypes GiftProgramType { get; set; }

        /// <summary>
        /// This is optional. This field is required by the processors: FirstData_Rapid_Connect and ValueLink_Processing
        /// </summary>
        [DataMember(Name = "giftCardProgram", IsRequired = false)]
        [Description("This field is for Valutec gift/loyalty card program. <br>'01' = Original Gift Card Program <br>'02' = Promotional Gift Card Program <br>'03' = Original Combo Card Program <br>'04' = Auto Rewards LPR Card Program <br>'05' = Original Loyalty Card Program")]
        [ApiAllowableValues("GiftCardProgram", "01", "02", "03", "04", "05")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string GiftCardProgram { get; set; }

        /// <summary>
        /// Container item for all applicable Fleet information. This should only be passed for Fleet processing
        /// </summary>
        [DataMember(Name = "fleet", IsRequired = false)]
        [Description("The fleet section that contains all applicable fleet. <a href='../help/kb/fleet.html'>more&raquo;</a>")]
        public Fleet Fleet { get; set; }
    }
}
