/*
 * Defines the request body for refunding to a stored token through POST /v1/refund/token. It
 * shares the token, expiration, configuration, lane and reference members with the sale and
 * authorization requests. It has no address, tip, surcharge, healthcare, auto rental or
 * estimated-amount members. It also does not implement IHealthcareRequest, so code that handles
 * healthcare requests through that interface does not see it.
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
    /// The route attribute binds this class to POST /v1/refund/token.
    /// IReturn&lt;TokenRefundResponse&gt; links the request to its response type for typed clients.
    /// </summary>
    [DataContract(Name = "tokenRefundRequest")]
    [TriPosRoute("/v1/refund/token", "POST", "tokenRefund", 
        ExpressMethods = "CreditCardRefund",
        Summary = "Creates a new card refund using a token based on the passed in amounts", 
        Notes = "See <a href='../help/kb/omniToken.html'>OmniToken documentation</a> for more information.")]
    [ApiResponse(System.Net.HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class TokenRefundRequest : ApiRequest, IReturn<TokenRefundResponse>, ITokenTransactionRequest, ILaneIdentifier
    {
        /// <summary>
        /// An instance built with this constructor starts with a non-null RequestConfiguration,
        /// matching the other token requests.
        /// </summary>
        public TokenRefundRequest()
        {
            Configuration = new RequestConfiguration();
        }
        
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

        /// <summary>
        /// CardLogo and TokenProvider are enums marked required. When they are absent they keep the
        /// value 0, and nothing here detects that.
        /// </summary>
        [DataMember(Name = "cardLogo", IsRequired = true)]
        [Description("The card logo of the card that the token represents.")]
        [Parameters(Max = "20", DefaultParam = "")]
        public CardBrand CardLogo { get; set; }
        
        [DataMember(Name = "expirationMonth", IsRequired = false)]
        [Description("The expiration month of the card the token represents. Although this is not required, it is recommended for fraud protection.")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationMonth { get; set; }
        
        [DataMember(Name = "expirationYear", IsRequired = false)]
        [Description("The expiration year of the card the token represents. Although this is not required, it is recommended for fraud protection.")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationYear { get; set; }
        
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public RequestConfiguration Configuration { get; set; }

        /// <summary>
        /// ConvenienceFeeAmount is the only extra amount on a refund. Like TransactionAmount, it is
        /// a decimal that reads as 0 when omitted.
        /// </summary>
        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal ConvenienceFeeAmount { get; set; }

        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// LaneId defaults to 0 when laneId is missing, despite IsRequired.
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
    }
}
