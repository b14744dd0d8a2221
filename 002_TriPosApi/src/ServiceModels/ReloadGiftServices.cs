/*
 * Models gift and loyalty card reloads at /v1/gift/reload, along with the shared gift request and
 * response types and an authorization configuration type. ReloadGiftRequest adds no members, so
 * its body is exactly GiftTransactionRequest. On the response side, UpdateResult is layered. Each
 * override calls its base first: BaseResponse sets the common result, GiftTransactionResponse
 * copies the card, balance and BIN fields plus the terminal ID, and ReloadGiftResponse then adds
 * TotalAmount. GetApiLinks offers a gift reversal link only for an approved result that has a
 * transaction ID. AuthorizationRequestConfiguration extends RequestConfiguration with per-request
 * overrides that are written onto ITransactionData after the base mapping.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Shared.Configuration;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Service request for RELOADING a gift card
    /// </summary>
    [DataContract(Name = "reloadGiftRequest")]
    [TriPosRoute("/v1/gift/reload", "POST", "reloadGift", ExpressMethods = "GiftCardReload",
        Summary = "Reloads the given gift/loyalty card with the specified amount")]
    public class ReloadGiftRequest : GiftTransactionRequest, ServiceStack.IReturn<ReloadGiftResponse>
    {    
    }

    /// <summary>
    /// Service response for RELOADING a gift card
    /// Inherits standard response
    /// </summary>
    [DataContract(Name = "reloadGiftResponse")]
    public class ReloadGiftResponse : GiftTransactionResponse
    {
        /// <summary>
        /// Non-nullable decimal that stays 0 until UpdateResult copies the processed total.
        /// </summary>
        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [swagger.Parameters(Max = "12", DefaultParam = "")]
        public decimal TotalAmount { get; set; }


        /// <summary>
        /// The constructors run from base to derived, so GiftTransactionResponse first sets Type to
        /// "giftTransactionResponse" and this line then replaces it with "reloadGiftResponse".
        /// </summary>
        public ReloadGiftResponse(IRequest webRequest) : base(webRequest)
        {
            this.Type = "reloadGiftResponse";
        } 
     
        /// <summary>
        /// The base call must come first so the shared gift fields are filled before the
        /// reload-specific total is added.
        /// </summary>
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            base.UpdateResult(transactionResponse, hostConfig);

            TotalAmount = transactionResponse.TotalAmount;
        }
    }

    /// <summary>
    /// Gift/Loyalty transaction request 
    /// </summary> 
    [DataContract(Name = "giftTransactionRequest")]
    public class GiftTransactionRequest : LaneRequest, ILaneLockingRequest
    {
        /// <summary>
        /// Configuration starts as a fresh RequestConfiguration, so a body that omits the
        /// configuration member still leaves a non-null object. A body that supplies the member
        /// replaces it.
        /// </summary>
        public GiftTransactionRequest()
        {
            Configuration = new RequestConfiguration();
        }

        /// <summary>
        /// Non-nullable, so an omitted amount reads as 0 rather than being rejected here.
        /// </summary>
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [swagger.Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal TransactionAmount { get; set; }


        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public RequestConfiguration Configuration { get; set; }


        [DataMember(Name = "storeCard", IsRequired = false)]
        [Description("Information necessary to process a StoreCard transaction.")]
        public StoreCard StoreCard { get; set; }


        /// <summary>
        /// Serialized under the DataMember name invokeManualEntry; the C# property name
        /// InokeManualEntry does not appear on the wire.
        /// </summary>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description(" Invokes manual card entry.")]
        [swagger.Parameters(Max = "5", DefaultParam = "false")]
        public bool InokeManualEntry { get; set; }


        /// <summary>
        /// Declared as a string even though the allowable values come from bool; this class
        /// performs no parsing or checking of the text.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [ApiAllowableValues(nameof(IsCscSupported), typeof(bool))]
        [swagger.Parameters(Max = "5", DefaultParam = "false")]
        public string IsCscSupported { get; set; }


        /// <summary>
        /// Enum-typed, and the documented wire values are "0" and "1".
        /// </summary>
        [DataMember(Name = "giftProgramType", IsRequired = false)]
        [Description("This field is for Valutec gift/loyalty card type. The value 0 is for gift and 1 for loyalty")]
        [ApiAllowableValues(nameof(GiftProgramType), "0", "1")]
        [swagger.Parameters(Max = "1", DefaultParam = "0")]
        public GiftProgramTypes GiftProgramType { get; set; }


        /// <summary>
        /// Free text limited to two-character codes by the documentation only; nothing in this
        /// class checks it.
        /// </summary>
        [DataMember(Name = "giftCardProgram", IsRequired = false)]
        [Description("This field is for Valutec gift/loyalty card program. <br>'01' = Original Gift Card Program <br>'02' = Promotional Gift Card Program <br>'03' = Original Combo Card Program <br>'04' = Auto Rewards LPR Card Program <br>'05' = Original Loyalty Card Program")]
        [ApiAllowableValues(nameof(GiftCardProgram), "01", "02", "03", "04", "05")]
        [swagger.Parameters(Max = "2", DefaultParam = "")]
        public string GiftCardProgram { get; set; }
    }

    /// <summary>
    /// Base response for gift transactions. It holds card and balance details, which UpdateResult
    /// fills from a processed TransactionProcessResponse.
    /// </summary>
    [DataContract(Name = "giftTransactionResponse")]
    public class GiftTransactionResponse : BaseResponse
    {
        /// <summary>
        /// BinAttributes is a dictionary(key/value pair) of BIN attributes 
        /// </summary>
        [DataMember(Name = "binAttributes")]
        [Description("Available binAttributes of card. <a href='../help/kb/cardBinAttributes.html'>more&raquo;</a>")]
        public Dictionary<string, bool> BinAttributes { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Sets the Type discriminator after the base constructor; derived responses such as
        /// ReloadGiftResponse overwrite it.
        /// </summary>
        public GiftTransactionResponse(IRequest webRequest) : base(webRequest)
        {
            this.Type = "giftTransactionResponse";
        }

        /// <summary>
        /// Filled only by UpdateResult, from the processed transaction's account number.
        /// </summary>
        [DataMember(Name = "accountNumber")]
        [Description("The card account number.")]
        [swagger.Parameters(Max = "19", DefaultParam = "")]
        public string AccountNumber { get; set; }


        [DataMember(Name = "approvedAmount")]
        [Description("The amount approved for the transaction.")]
        [swagger.Parameters(Max = "10", DefaultParam = "")]
        public decimal ApprovedAmount { get; set; }


        /// <summary>
        /// Nullable, so a host that returns no balance leaves it null rather than 0.
        /// </summary>
        [DataMember(Name = "balanceAmount")]
        [Description("The balance of the gift card.")]
        [swagger.Parameters(Max = "13", DefaultParam = "")]
        public decimal? BalanceAmount { get; set; }


        [DataMember(Name = "balanceCurrencyCode")]
        [Description("The balance currency code.")]
        [swagger.Parameters(Max = "4", DefaultParam = "")]
        public string BalanceCurrencyCode { get; set; }


        [DataMember(Name = "binValue")]
        [Description("The BIN entry that matched the account number.")]
        [swagger.Parameters(Max = "6", DefaultParam = "")]
        public string BinValue { get; set; }


        [DataMember(Name = "cardLogo")]
        [Description("The card logo (e.g. Visa, Mastercard, etc).")]
        [swagger.Parameters(Max = "20", DefaultParam = "")]
        public string CardLogo { get; set; }


        [DataMember(Name = "entryMode")]
        [Description("Description of how card was entered: Keyed, Swiped, Chip.")]
        [swagger.Parameters(Max = "32", DefaultParam = "")]
        public string EntryMode { get; set; }


        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction")]
        [swagger.Parameters(Max = "40", DefaultParam = "")]
        public string TerminalId {get; set;}


        [DataMember(Name = "giftPointsBalance")]
        [Description("This field provides gift points balance for Valutec gift/loyalty cards.")]
        [swagger.Parameters(Max = "9", DefaultParam = "")]

        public string GiftPointsBalance { get; set; }


        [DataMember(Name = "giftRewardLevel")]
        [Description("This field provides gift reward level for Valutec gift/loyalty cards.")]
        [swagger.Parameters(Max = "1", DefaultParam = "")]
        public string GiftRewardLevel { get; set; }


        /// <summary>
        /// Copies the processed transaction's card, balance and BIN fields onto this response after
        /// the base result is applied.
        /// </summary>
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            base.UpdateResult(transactionResponse, hostConfig);
            BalanceAmount = transactionResponse.BalanceAmount;
            BalanceCurrencyCode = transactionResponse.BalanceCurrencyCode;
            AccountNumber = transactionResponse.AccountNumber;
            BinValue = transactionResponse.BinValue;
            CardLogo = transactionResponse.CardLogo;
            // EntryMode is converted to text with ToString, so callers see a string rather than
            // the source value's type.
            EntryMode = transactionResponse.EntryMode.ToString();
            ApprovedAmount = transactionResponse.ApprovedAmount;
            GiftPointsBalance = transactionResponse.GiftPointsBalance;
            GiftRewardLevel = transactionResponse.GiftRewardLevel;
            // Replaces the empty dictionary created by the initializer, so BinAttributes is
            // whatever the transaction response holds, including null.
            BinAttributes = transactionResponse.BinAttributes;

            // TerminalId comes only from the host configuration; with no config it keeps its
            // previous value.
            if(hostConfig != null)
            {
                TerminalId = hostConfig.TerminalId; 
            }                
        }

        /// <summary>
        /// Builds the HATEOAS links for the response. A gift reversal link keyed by TransactionId
        /// is added only when the result is approved and the ID is non-empty; in every other case
        /// the list is empty.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var links = new List<ApiLink>();
            if (IsApproved && !string.IsNullOrEmpty(TransactionId))
            {
                links.Add(ApiLink.Create(ApiLink.Reversal.Link, TransactionId, "gift", WebRequest));
            }

            return links;
        }
    }

    /// <summary>
    /// Authorization Request Configuration
    /// </summary>
    [DataContract(Name = "authorizationRequestConfiguration")]
    public class AuthorizationRequestConfiguration : RequestConfiguration
    { 

        /// <summary>
        /// Null means no override was supplied; the setter below only ever replaces it with text
        /// that parses as a boolean.
        /// </summary>
        private string isManualEntryAllowed = null;

        /// <summary>
        ///  IsManualEntryAllowed Override
        /// </summary>
        [DataMember(Name = "isManualEntryAllowed", IsRequired = false)]
        [Description("Use this parameter to allow manual entry of card account numbers on the PIN pad.")]
        [swagger.Parameters(Max = "5", DefaultParam = "true")]
        public string IsManualEntryAllowed
        {
            // Returns the raw stored text, such as "True" or "false", not a parsed bool.
            get => isManualEntryAllowed;
            set
            {
                // bool.TryParse accepts "true" or "false" in any letter case, and the original
                // text is stored. Anything else, including null or "yes", is ignored and the
                // previous value is kept, so once set the override cannot be cleared back to null
                // through this setter.
                if (bool.TryParse(value, out bool isManualEntryAllowedResult))
                {
                    isManualEntryAllowed = value;
                }
            }
        }


        /// <summary>
        /// UserInputTimeout Override
        /// </summary>
        [DataMember(Name = "userInputTimeout", IsRequired = false)]
        [Description("Specifies the user input timeout.")]
        [swagger.Parameters(Max = "10", DefaultParam = "60000")]
        public string UserInputTimeout { get; set; }

        /// <summary>
        /// Maps the configuration onto the pipeline transaction data
        /// </summary>
        public override void MapToPipelineDataStructure(ITransactionData transactionData)
        {
            // The base mapping runs first, and this type's own members are then applied through
            // PopulateUsing.
            base.MapToPipelineDataStructure(transactionData);
            transactionData.PopulateUsing<AuthorizationRequestConfiguration, ITransactionData>(this);
        }

        /// <summary>
        /// ProvisionalAmount Override
        /// </summary>
        [DataMember(Name = "provisionalAmount", IsRequired = false)]
        [Description("Override provisional amount used for QC transactions, which is $1.00 by default")]
        [swagger.Parameters(Max = "10", DefaultParam = "1")]
        public string ProvisionalAmount { get; set; }

        /// <summary>
        /// Card Read Retries Override
        /// </summary>
        [DataMember(Name = "cardReadRetries")]
        [Description("Number of retries in case of bad card read. The\u00A0default\u00A0value\u00A0is\u00A01.")]
        [ApiAllowableValues("cardReadRetries", typeof(int))]
        [swagger.Parameters(Max = "10", DefaultParam = "1")]
        public int? CardReadRetries { get; set; }


        /// <summary>
        /// Defaults to BasicSignaturePromptOption.None when the payload omits the member.
        /// </summary>
        [DataMember(Name = "promptForSignature")]
        [Description("Specifies how the signature prompt should be handled for the request. If a value is not provided, Never will be used. See <a href='../help/kb/signaturePrompt.html'>Signature Prompt</a>.")]
        [ApiAllowableValues("SignaturePromptOption", typeof(BasicSignaturePromptOption))]
        [swagger.Parameters(Max = "32", DefaultParam = "Never")]
        public BasicSignaturePromptOption PromptForSignature { get; set; } =
            BasicSignaturePromptOption.None;
    }
    /// <summary>
    /// Authorization Completion Request Configuration
    /// </summary>
    [DataContract(Name = "authorizationCompletionRequestConfiguration")]
    public class AuthorizationCompletionRequestConfiguration : AuthorizationRequestConfiguration
    {
    }
}
