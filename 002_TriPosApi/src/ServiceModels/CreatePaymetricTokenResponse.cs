/*
 * Describes the JSON body returned after a card is tokenized. ServiceStack serializes each
 * DataMember under its camel-case name, and the Description and Parameters attributes supply the
 * help text and maximum lengths for the generated API docs. The constructor passes the incoming
 * request to the ApiResponse base and stamps the Type name. The service that builds the response
 * fills in the card, token and processor fields. Besides holding that data, the class has one
 * helper, which forwards an exception to the processor log when processor details are present.
 */
using System.Collections.Generic;
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
   [DataContract(Name = "createPaymetricTokenResponse")]
   public class CreatePaymetricTokenResponse : ApiResponse, IHasOfflineResponse, IHasProcessorResponse
    {
        /// <summary>
        /// BinAttributes starts as an empty dictionary rather than null, so callers can add flags
        /// without a null check. When no flags are added, it serializes as an empty object.
        /// </summary>
        [DataMember(Name = "binAttributes")]
        [Description("Available binAttributes of card. <a href='../help/kb/cardBinAttributes.html'>more&raquo;</a>")]
        public Dictionary<string, bool> BinAttributes { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Type repeats the DataContract name, so every instance identifies itself the same way
        /// whichever code creates it.
        /// </summary>
        public CreatePaymetricTokenResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "createPaymetricTokenResponse";
        }

        [DataMember(Name = "accountNumber")]
        [Description("The card account number.")]
        [Parameters(DefaultParam = "", Max = "19")]
        public string AccountNumber { get; set; }

        /// <summary>
        /// Six characters matches the card bin length. Like CardHolderName and EntryMode, this
        /// value is described as supplied only for the plain token request, not the transaction-ID
        /// variant.
        /// </summary>
        [DataMember(Name = "binValue")]
        [Description("The card bin value. This value is only provided for a CreatePaymetricTokenRequest NOT for a CreatePaymetricTokenWithTransIdRequest.")]
        [Parameters(DefaultParam = "", Max = "6")]
        public string BinValue { get; set; }

        [DataMember(Name = "cardHolderName")]
        [Description("The card holder name on the card. This value is only provided for a CreatePaymetricTokenRequest NOT for a CreatePaymetricTokenWithTransIdRequest. If the card is keyed for a CreatePaymetricTokenRequest this value will be empty.")]
        [Parameters(DefaultParam = "", Max = "80")]
        public string CardHolderName { get; set; }

        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other.")]
        [Parameters(DefaultParam = "", Max = "20")]
        public string CardLogo { get; set; }

        [DataMember(Name = "entryMode")]
        [Description("Description of how card was entered. This value is only provided for a CreatePaymetricTokenRequest NOT for a CreatePaymetricTokenWithTransIdRequest.")]
        [Parameters(DefaultParam = "", Max = "32")]
        [ApiAllowableValues("EntryMode", typeof(TransactionDataEntryMode))]
        public string EntryMode { get; set; }

        /// <summary>
        /// Month and year are two-character strings, so a card expiring in March of a year ending
        /// in 27 reads "03" and "27". No parsing happens here.
        /// </summary>
        [DataMember(Name = "expirationMonth")]
        [Description("The card's expiration month")]
        [Parameters(DefaultParam = "", Max = "2")]
        public string ExpirationMonth { get; set; }

        [DataMember(Name = "expirationYear")]
        [Description("The card's expiration year")]
        [Parameters(DefaultParam = "", Max = "2")]
        public string ExpirationYear { get; set; }

        [DataMember(Name = "merchantId")]
        [Description("The merchant ID used to process the transaction.")]
        [Parameters(DefaultParam = "", Max = "50")]
        public string MerchantId { get; set; }

        [DataMember(Name = "tokenProvider")]
        [Description("The Token Provider.")]
        [Parameters(DefaultParam = "", Max = "32")]
        public string TokenProvider { get; set; }

        [DataMember(Name = "tokenId")]
        [Description("The Token ID.")]
        [Parameters(DefaultParam = "", Max = "100")]
        public string TokenId { get; set; }

        [DataMember(Name = "transactionDateTime")]
        [Description("Transaction date/time in ISO8601 format")]
        [Parameters(DefaultParam = "", Max = "35")]
        public string TransactionDateTime { get; set; }

        /// <summary>
        /// Processor has no initializer and stays null until the building service assigns it.
        /// AddProcessorLog depends on that.
        /// </summary>
        [DataMember(Name = "_processor")]
        [Description("Response information from the processor.")]
        public Processor Processor { get; set; }

        /// <summary>
        /// A boolean value indicating whether triPOS is disconnected from the host.
        /// </summary>
        [DataMember(Name = "isOffline")]
        [Description("A boolean value indicating whether triPOS is disconnected from the host.")]
        [Parameters(DefaultParam = "", Max = "5")]
        public bool IsOffline { get; set; }

        /// <summary>
        /// Forwards the exception to the processor log only when Processor has been assigned. With
        /// a null Processor nothing is recorded, so Processor must be set before calling this if
        /// the log entry is wanted.
        /// </summary>
        public void AddProcessorLog(System.Exception exception)
        {
            if (Processor != null)
            {
                Processor.AddProcessorLog(exception);
            }
        }
    }
}
