/*
 * Returns the result of Omni token creation: the token and its provider, card details such as
 * account number, BIN, logo and expiry, the merchant ID and the transaction time. It also carries
 * the processor's response and an offline flag through the IHasProcessorResponse and
 * IHasOfflineResponse interfaces. Exception logging is forwarded to the Processor object when one
 * is attached.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "createOmniTokenResponse")]
    public class CreateOmniTokenResponse : ApiResponse, IHasOfflineResponse, IHasProcessorResponse
    {
        public CreateOmniTokenResponse(IRequest webRequest) : base(webRequest)
        {
            // The Type tag and the data contract name are both "createOmniTokenResponse".
            Type = "createOmniTokenResponse";
        }

		[DataMember(Name = "accountNumber")]
		[Description("The card account number.")]
        [swagger.Parameters(Max = "19")]
		public string AccountNumber { get; set; }

        [DataMember(Name = "binAttributes")]
        [Description("Available binAttributes of card. <a href='../help/kb/cardBinAttributes.html'>more&raquo;</a>")]
        public Dictionary<string, bool> BinAttributes { get; set; } = new Dictionary<string, bool>();

        [DataMember(Name = "binValue")]
		[Description("The card bin value. This value is only provided for a CreateOmniTokenRequest NOT for a CreateOmniTokenWithTransIdRequest.")]
        [swagger.Parameters(Max = "6")]
		public string BinValue { get; set; }

		[DataMember(Name = "cardHolderName")]
		[Description("The card holder name on the card. This value is only provided for a CreateOmniTokenRequest NOT for a CreateOmniTokenWithTransIdRequest. If the card is keyed for a CreateOmniTokenRequest this value will be empty.")]
        [swagger.Parameters(Max = "80")]
		public string CardHolderName { get; set; }

		[DataMember(Name = "cardLogo")]
		[Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other.")]
        [swagger.Parameters(Max = "20")]
		public string CardLogo { get; set; }

		/// <summary>
		/// EntryMode is a string, while ApiAllowableValues lists the TransactionDataEntryMode
		/// values as its documented choices.
		/// </summary>
		[DataMember(Name = "entryMode")]
		[Description("Description of how card was entered. This value is only provided for a CreateOmniTokenRequest NOT for a CreateOmniTokenWithTransIdRequest.")]
		[ApiAllowableValues("EntryMode", typeof(TransactionDataEntryMode))]
        [swagger.Parameters(Max = "32")]
		public string EntryMode { get; set; }

		[DataMember(Name = "expirationMonth")]
		[Description("The card's expiration month")]
        [swagger.Parameters(Max = "2")]
		public string ExpirationMonth { get; set; }

		/// <summary>
		/// ExpirationMonth and ExpirationYear are strings rather than numbers, so leading zeros are
		/// kept as received.
		/// </summary>
		[DataMember(Name = "expirationYear")]
		[Description("The card's expiration year")]
        [swagger.Parameters(Max = "2")]
		public string ExpirationYear { get; set; }
		[DataMember(Name = "merchantId")]
		[Description("The merchant ID used to process the transaction.")]
        [swagger.Parameters(Max = "50")]
		public string MerchantId { get; set; }

		[DataMember(Name = "tokenProvider")]
		[Description("The Token Provider.")]
        [swagger.Parameters(Max = "32")]
		public string TokenProvider { get; set; }

		[DataMember(Name = "tokenId")]
		[Description("The Token ID.")]
        [swagger.Parameters(Max = "100")]
		public string TokenId { get; set; }

		[DataMember(Name = "transactionDateTime")]
		[Description("Transaction date/time in ISO8601 format")]
        [swagger.Parameters(Max = "35")]
		public string TransactionDateTime { get; set; }

        /// <summary>
        /// Serialized under "_processor". It may be null, and AddProcessorLog allows for that.
        /// </summary>
        [DataMember(Name = "_processor")]
        [Description("Response information from the processor.")]
        [swagger.Parameters]
        public Processor Processor { get; set; }

        /// <summary>
        /// IsOffline is a plain bool, so it is false unless it is set.
        /// </summary>
        [DataMember(Name = "isOffline")]
        [Description("A boolean value indicating whether triPOS is disconnected from the host.")]
        [swagger.Parameters(Max = "5")]
        public bool IsOffline { get; set; }

        /// <summary>
        /// Lets callers log an exception against the response without checking Processor first.
        /// </summary>
        public void AddProcessorLog(Exception exception)
        {
            // With no Processor attached, the null-conditional call does nothing, and this method
            // records the exception nowhere.
            Processor?.AddProcessorLog(exception);
        }
    }
}
