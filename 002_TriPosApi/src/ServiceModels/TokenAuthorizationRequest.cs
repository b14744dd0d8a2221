/*
 * Defines the request body for creating a card authorization from a stored token rather than from
 * a card presented at a terminal. The body carries the token details, the amounts, an optional
 * address, and optional healthcare and auto rental sections. Attributes on the class bind it to a
 * POST route and declare its response type. Attributes on each property fix its serialized JSON
 * name and supply description, length and default metadata. The class holds data only: it does no
 * validation or amount arithmetic, so any checks on these values happen elsewhere.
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
    /// The data contract name and each DataMember Name set the camel-case JSON names the client
    /// must use. TriPosRoute binds the class to POST /v1/authorization/token.
    /// IReturn&lt;TokenAuthorizationResponse&gt; lets ServiceStack typed clients infer the response
    /// type. ApiResponse only documents the 401 case; it does not produce it.
    /// </summary>
    [DataContract(Name = "tokenAuthorizationRequest")]
    [TriPosRoute("/v1/authorization/token", "POST", "tokenAuthorization", 
        ExpressMethods = "CreditCardAuthorization",
        Summary = "Creates a new card authorization using a token based on the passed in amounts", 
        Notes = "See <a href='../help/kb/omniToken.html'>OmniToken documentation</a> for more information.")]
    [ApiResponse(System.Net.HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class TokenAuthorizationRequest : ApiRequest, IReturn<TokenAuthorizationResponse>, IHealthcareRequest, ITokenTransactionRequest, ILaneIdentifier
    {
        /// <summary>
        /// An instance built with this constructor starts with an empty RequestConfiguration, so
        /// Configuration is not null when the client omits that section. A later assignment
        /// replaces it, and that includes null.
        /// </summary>
        public TokenAuthorizationRequest()
        {
            Configuration = new RequestConfiguration();
        }

        /// <summary>
        /// TokenId, TokenProvider, VaultId and CardLogo are the members marked IsRequired, but
        /// nothing in this class enforces that. The two enum-typed members hold the value 0 when
        /// they are never set.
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

        /// <summary>
        /// ExpirationMonth and ExpirationYear are plain strings with a Max of 2 in their metadata.
        /// Nothing here checks their format or range, so a value like "13" passes through this
        /// class unchanged.
        /// </summary>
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
        /// Address, Healthcare and AutoRental are reference types with no initializer, so each one
        /// is null unless the client sends its section. Any reader of these properties must allow
        /// for null.
        /// </summary>
        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        public Address Address { get; set; }

        [DataMember(Name = "configuration", IsRequired = false)]
        [Description(
            "Any value included in this section will override the corresponding value set in the triPOS.config")]
        public RequestConfiguration Configuration { get; set; }

        /// <summary>
        /// The amount properties are non-nullable decimals, so an omitted amount reads as 0. For
        /// example, a body without convenienceFeeAmount looks the same as one that sends 0.00.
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

        /// <summary>
        /// LaneId is an int, so a missing laneId becomes 0 and cannot be told apart from lane 0.
        /// Its Max metadata is left empty.
        /// </summary>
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
        /// This request uses AutoRentalBasic, while the token sale request uses the AutoRental type
        /// for the same JSON name. A change to one type does not carry over to the other.
        /// </summary>
        [DataMember(Name = "autoRental")]
        [Description("The auto rental parameters to be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>")]
        public AutoRentalBasic AutoRental { get; set; }

        /// <summary>
        /// The indicator is a free string: the allowable values are documentation only, and nothing
        /// here rejects other values.
        /// </summary>
        [DataMember(Name = "estimatedAmountIndicator", IsRequired = false)]
        [Description("The EstimatedAmountIndicator can be used by merchants/integrators to define the TransactionAmount submitted to Express either as an Estimated Amount (i.e. amount to charge cardholder may change) or a Final Amount (i.e. amount to charge cardholder will not change).  It will be a 1-character request field supporting the following request settings:")]
        [ApiAllowableValues("EstimatedAmountIndicator", " (0 or empty/missing) = Default/Unknown", "1 = Estimated Amount", "2 = Final Amount")]
        [Parameters(Max = "1", DefaultParam = "0")]
        public string EstimatedAmountIndicator { get; set; }
        
    }
}
