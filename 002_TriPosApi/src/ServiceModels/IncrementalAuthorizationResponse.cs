/*
 * Carries the result of an incremental authorization back to the caller. The constructor hands the
 * request to ApiResponse and sets the Type name. The service then fills the transaction, card,
 * approval, status, token and offline fields, and ServiceStack serializes them under their
 * DataMember names. Description, Parameters and ApiAllowableValues feed the generated API
 * documentation with help text, lengths and the enum names callers may see.
 */
using System.Linq;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "incrementalAuthorizationResponse")]
    public class IncrementalAuthorizationResponse : ApiResponse, IHasOfflineResponse, IHasProcessorResponse
    {
        /// <summary>
        /// Type mirrors the DataContract name so clients can tell this response apart from other
        /// response kinds.
        /// </summary>
        public IncrementalAuthorizationResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "incrementalAuthorizationResponse";
        }

        [DataMember(Name = "transactionId")]
        [Description("The transaction ID from the processor")]
        [Parameters(DefaultParam = "", Max = "19")]
        public string TransactionId { get; set; }

        /// <summary>
        /// TotalAmount is a decimal so currency amounts such as 10.10 stay exact, without the
        /// binary rounding that float or double would add.
        /// </summary>
        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [Parameters(DefaultParam = "", Max = "12")]
        public decimal TotalAmount { get; set; }

        [DataMember(Name = "accountNumber")]
        [Description("The card account number.")]
        [Parameters(DefaultParam = "", Max = "19")]
        public string AccountNumber { get; set; }

        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other.")]
        [Parameters(DefaultParam = "", Max = "20")]
        public string CardLogo { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction")]
        [Parameters(DefaultParam = "", Max = "40")]
        public string TerminalId { get; set; }

        [DataMember(Name = "approvalNumber")]
        [Description("Approval number from the processor. Depending on card type and processor an approval number might not be returned.")]
        [Parameters(DefaultParam = "", Max = "30")]
        public string ApprovalNumber { get; set; }

        /// <summary>
        /// As a plain bool, IsApproved serializes as false whenever the host never set it.
        /// </summary>
        [DataMember(Name = "isApproved")]
        [Description("Set to true if the host approved the transaction.")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool IsApproved { get; set; }

        [DataMember(Name = "_processor")]
        [Description("Response information from the processor.")]
        public Processor Processor { get; set; }

        /// <summary>
        /// StatusCode is typed as the TransactionFlowStatus enum, so only that enum's members can
        /// be assigned. MarketCode below is only a string.
        /// </summary>
        [DataMember(Name = "statusCode")]
        [Description("The status code for the transaction.")]
        [Parameters(DefaultParam = "", Max = "40")]
        [ApiAllowableValues(nameof(TransactionFlowStatus), typeof(TransactionFlowStatus))]
        public TransactionFlowStatus StatusCode { get; set; }

        [DataMember(Name = "transactionDateTime")]
        [Description("Transaction date/time in ISO8601 format")]
        [Parameters(DefaultParam = "", Max = "35")]
        public string TransactionDateTime { get; set; }

        [DataMember(Name = "merchantId")]
        [Description("The Merchant used to process the transaction.")]
        [Parameters(DefaultParam = "", Max = "50")]
        public string MerchantId { get; set; }

        [DataMember(Name = "referenceNumber")]
        [Description("The transaction's reference number.")]
        [Parameters(DefaultParam = "", Max = "50")]
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// MarketCode is held as a string although its allowed values are listed from the
        /// MarketCode enum, so whatever text the service assigns is sent unchanged.
        /// </summary>
        [DataMember(Name = "marketCode")]
        [Description("The market code of the transaction. ")]
        [Parameters(DefaultParam = "", Max = "32")]
        [ApiAllowableValues("MarketCode", typeof(MarketCode))]
        public string MarketCode { get; set; }

        /// <summary>
        /// A boolean value indicating whether triPOS is disconnected from the host.
        /// </summary>
        [DataMember(Name = "isOffline")]      
        [Description("A boolean value indicating whether triPOS is disconnected from the host.")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool IsOffline { get; set; }

        /// <summary>
        /// TokenId and TokenProvider together identify the stored card token, and each has its own
        /// length limit.
        /// </summary>
        [DataMember(Name = "tokenId")]
        [Description("The Token ID.")]
        [Parameters(DefaultParam = "", Max = "100")]
        public string TokenId { get; set; }

        [DataMember(Name = "tokenProvider")]
        [Description("The Token Provider.")]
        [Parameters(DefaultParam = "", Max = "32")]
        public string TokenProvider { get; set; }
    }
}
