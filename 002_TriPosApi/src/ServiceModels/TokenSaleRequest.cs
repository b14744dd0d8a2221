/*
 * Defines the request body for a card sale charged to a stored token through POST /v1/sale/token.
 * Its members match the token authorization request, apart from the type of its auto rental
 * section. Attributes map each property to a camel-case JSON name and supply length and default
 * metadata. No validation or amount arithmetic happens in this class.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// TriPosRoute binds the class to POST /v1/sale/token. IReturn&lt;TokenSaleResponse&gt; gives
    /// typed clients the response type. IHealthcareRequest and ITokenTransactionRequest let shared
    /// code treat this request like the other token requests.
    /// </summary>
    [DataContract(Name = "tokenSaleRequest")]
    [TriPosRoute("/v1/sale/token", "POST", "tokenSale", 
        ExpressMethods = "CreditCardSale",
        Summary = "Creates a new card sale using a token based on the passed in amounts", 
        Notes = "See <a href='../help/kb/omniToken.html'>OmniToken documentation</a> for more information.")]
    [ApiResponse(System.Net.HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class TokenSaleRequest : ApiRequest, IReturn<TokenSaleResponse>, IHealthcareRequest, ITokenTransactionRequest, ILaneIdentifier
    {
        /// <summary>
        /// An instance built with this constructor starts with an empty RequestConfiguration, so
        /// Configuration is not null even when the client omits that section.
        /// </summary>
        public TokenSaleRequest()
        {
            Configuration = new RequestConfiguration();
        }

        /// <summary>
        /// The four required members are TokenId, TokenProvider, VaultId and CardLogo. The
        /// IsRequired flag is metadata, and this class does not check for missing or empty values.
        /// </summary>
        [DataMember(Name = "tokenId", IsRequired = true)]
        [Description("The token ID used for the sale.")]
        [Parameters(Max = "100", DefaultParam = "")]
        public string TokenId { get; set; }

        [DataMember(Name = "tokenProvider", IsRequired = true)]
        [Description("The type of token ID used for the sale.")]
        [Parameters(Max = "32", DefaultParam = "")]
        public TransactionTokenType TokenProvider { get; set; }

        [DataMember(Name = "vaultId", IsRequired = true)]
        [Description("The Vault ID used to create the token.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string VaultId { get; set; }

        [DataMember(Name="cardLogo", IsRequired = true)]
        [Description("The card logo of the card that the token represents.")]
        [Parameters(Max = "20", DefaultParam = "")]
        public CardBrand CardLogo { get; set; }

        [DataMember(Name = "expirationMonth", IsRequired = false)]
        [Description(
            "The expiration month of the card the token represents. Although this is not required, it is recommended for fraud protection.")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationMonth { get; set; }

        [DataMember(Name = "expirationYear", IsRequired = false)]
        [Description(
            "The expiration year of the card the token represents. Although this is not required, it is recommended for fraud protection.")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationYear { get; set; }

        /// <summary>
        /// Address, Healthcare and AutoRental stay null unless sent, so consumers must check them
        /// before use.
        /// </summary>
        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        public Address Address { get; set; }

        [DataMember(Name = "configuration", IsRequired = false)]
        [Description(
            "Any value included in this section will override the corresponding value set in the triPOS.config")]
        public RequestConfiguration Configuration { get; set; }

        /// <summary>
        /// Each amount is a non-nullable decimal, so omitting it gives 0, the same as sending 0.00.
        /// </summary>
        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal ConvenienceFeeAmount { get; set; }

        [DataMember(Name = "creditSurchargeAmount")]
        [Description("The credit surcharge amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal CreditSurchargeAmount { get; set; }
        
        [DataMember(Name = "tipAmount")]
        [Description("The tip amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged.")]
        [Parameters(Max = "12", DefaultParam = "0.00")]
        public decimal TipAmount { get; set; }

        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal TransactionAmount { get; set; }

        [Description("Specifies which lane to use for the card sale.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        [DataMember(Name = "clerkNumber", IsRequired = false)]
        [Description("An optional clerk number for reference.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string ClerkNumber { get; set; }
        
        [DataMember(Name = "referenceNumber", IsRequired = false)]
        [Description("A user defined reference number.")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string ReferenceNumber { get; set; }
        
        [DataMember(Name = "shiftId", IsRequired = false)]
        [Description("An optional shift id for reference.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string ShiftId { get; set; }

        [DataMember(Name = "ticketNumber", IsRequired = false)]
        [Description("An optional ticket number.")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string TicketNumber { get; set; }

        [DataMember(Name = "healthcare", IsRequired = false)]
        [Description("The healthcare section that contains all applicable healthcare-qualified amounts. <a href='../help/kb/healthcare.html'>more&raquo;</a>")]
        public Healthcare Healthcare { get; set; }

        /// <summary>
        /// AutoRental here uses the AutoRental type, while the token authorization request uses
        /// AutoRentalBasic under the same JSON name.
        /// </summary>
        [DataMember(Name = "autoRental")]
        [Description("The auto rental parameters to be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>")]
        public AutoRental AutoRental { get; set; }

        /// <summary>
        /// The indicator is stored as a string. The allowable values appear only in documentation
        /// metadata and are not checked by this class.
        /// </summary>
        [DataMember(Name = "estimatedAmountIndicator", IsRequired = false)]
        [Description("The EstimatedAmountIndicator can be used by merchants/integrators to define the TransactionAmount submitted to Express either as an Estimated Amount (i.e. amount to charge cardholder may change) or a Final Amount (i.e. amount to charge cardholder will not change).  It will be a 1-character request field supporting the following request settings:")]
        [ApiAllowableValues("EstimatedAmountIndicator", " (0 or empty/missing) = Default/Unknown", "1 = Estimated Amount", "2 = Final Amount")]
        [Parameters(Max = "1", DefaultParam = "0")]
        public string EstimatedAmountIndicator { get; set; }
    }
}
