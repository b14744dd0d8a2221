/*
 * Builds the API response for a card authorization. UpdateResult lets the base class fill the
 * common fields first. It then copies amounts, card, token, EMV and non-financial data from the
 * pipeline's TransactionProcessResponse, and sets a QuickChip message for two flow statuses.
 * GetApiLinks builds the follow-up links from several inputs: the approval state, the transaction
 * ID, the payment type, the MarketCode set by the caller, the card logo and the flow status.
 * Merchant-approved transactions also get a forward link that carries the current request ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Extensions;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Web;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "authorizationResponse")]
    public class AuthorizationResponse : BaseCardResponse
    {
        /// <summary>
        /// Fixes the Type string that identifies this response kind in the serialized output.
        /// </summary>
        public AuthorizationResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "authorizationResponse";
        }

        /// <summary>
        /// Stays null unless UpdateResult sees one of the two QuickChip flow statuses it handles.
        /// </summary>
        [DataMember(Name = "quickChipMessage")]
        [Description("The message unique to QuickChip pre-read functionality only.")]
        [Parameters(Max = "500")]
        public string QuickChipMessage { get; set; }

        [DataMember(Name = "approvedAmount")]
        [Description("The amount approved by the processor. This is the actual amount that will be charged or credited.")]
        [Parameters(Max = "10")]
        public decimal ApprovedAmount { get; set; }

        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee added to the transaction")]
        [Parameters(Max = "10")]
        public decimal ConvenienceFeeAmount { get; set; }

        [DataMember(Name = "subTotalAmount")]
        [Description("The original amount sent for the transaction.")]
        [Parameters(Max = "10")]
        public decimal SubTotalAmount { get; set; }

        [DataMember(Name = "tipAmount")]
        [Description("The tip amount added to the transaction.")]
        [Parameters(Max = "12")]
        public decimal TipAmount { get; set; }

        [DataMember(Name = "emv")]
        [Description("The fields used on the receipt for an EMV transaction. Null if the transaction was not EMV.")]
        [Parameters]
        public Emv Emv { get; set; }

        /// <summary>
        /// Holds the FsaCardUsed value as its enum name text, filled by UpdateResult.
        /// </summary>
        [DataMember(Name = "fsaCard")]
        [Description("Indicates whether the card used was a FSA card.<br />Note: Maybe = No BIN entry to determine if FSA.")]
        [ApiAllowableValues(nameof(FsaCardUsed), typeof(FsaCardUsed))]
        [Parameters(Max = "32")]
        public string FsaCard { get; set; }

        [DataMember(Name = "isCardInserted")]
        [Description("Indicates whether the EMV card was still inserted into the payment device when the transaction completed.")]
        [Parameters(Max = "5")]
        public bool IsCardInserted { get; set; }

        [Description("The card brand specific transaction ID that should be stored by the integrator.")]
        [DataMember(Name = "networkTransactionId")]
        [Parameters(Max = "40")]
        public string NetworkTransactionId { get; set; }

        /// <summary>
        /// EmitDefaultValue = false leaves this member out of the serialized output while it is
        /// null. That is the case whenever the pipeline reports no non-financial card data.
        /// </summary>
        [DataMember(Name = "nonFinancialData", EmitDefaultValue = false)]
        [Description("Non Financial data.")]
        public NonFinancialCard NonFinancialCard { get; set; }

        [DataMember(Name = "tokenId")]
        [Description("The Token ID.")]
        [Parameters(Max = "100")]
        public string TokenId { get; set; }

        [DataMember(Name = "tokenProvider")]
        [Description("The Token Provider.")]
        [Parameters(Max = "32")]
        public string TokenProvider { get; set; }

        [DataMember(Name = "creditSurchargeAmount")]
        [Description("The surcharge amount that was added to the transaction.")]
        [Parameters(Max = "10")]
        public decimal CreditSurchargeAmount { get; set; }

        [DataMember(Name = "transactionStored")]
        [Description("Indicates the transaction was not able to be processed online and was stored instead.")]
        [Parameters(Max = "5")]
        public bool TransactionStored { get; set; }

        /// <summary>
        /// The base call must come first. The assignments below then add to or overwrite what the
        /// base class filled in.
        /// </summary>
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            base.UpdateResult(transactionResponse, hostConfig);

            ApprovedAmount = transactionResponse.ApprovedAmount;
            ConvenienceFeeAmount = transactionResponse.ConvenienceFeeAmount;
            SubTotalAmount = transactionResponse.SubTotalAmount;
            TipAmount = transactionResponse.TipAmount;
            FsaCard = transactionResponse.FsaCard.ToString();
            NetworkTransactionId = transactionResponse.NetworkTransactionID;
            NonFinancialCard = NonFinacialCardMapping(transactionResponse.NonFinancialCard);
            TokenId = transactionResponse.TokenId;
            CreditSurchargeAmount = transactionResponse.CreditSurchargeAmount;

            // TokenProvider is set only when both the provider and the token ID are non-blank;
            // otherwise it keeps its previous value. Enum.Parse is case-sensitive and throws if
            // the provider text is neither a TransactionTokenType member name nor a number. A
            // numeric string is converted to the matching member name, or stays as digits if no
            // member has that value.
            bool isTokenIdAndProviderPresent = !string.IsNullOrWhiteSpace(transactionResponse.TokenProvider) && !string.IsNullOrWhiteSpace(transactionResponse.TokenId);
            if (isTokenIdAndProviderPresent)
            {
                TokenProvider = ((TransactionTokenType)Enum.Parse(typeof(TransactionTokenType), transactionResponse.TokenProvider)).ToString();
            }

            // Builds a fresh Emv only when the pipeline supplied one. An empty or null tag list
            // becomes null rather than an empty list. Within a tag, a null value becomes an empty
            // string.
            Emv = null == transactionResponse.Emv ? null : new Emv
            {
                ApplicationIdentifier = transactionResponse.Emv.ApplicationIdentifier,
                ApplicationLabel = transactionResponse.Emv.ApplicationLabel,
                ApplicationPreferredName = transactionResponse.Emv.ApplicationPreferredName,
                ApplicationTransactionCounter = transactionResponse.Emv.ApplicationTransactionCounter,
                Cryptogram = transactionResponse.Emv.Cryptogram,
                IssuerCodeTableIndex = transactionResponse.Emv.IssuerCodeTableIndex,
                Tags = transactionResponse.Emv.Tags.IsEmptyOrNull()
                  ? null
                  : transactionResponse.Emv.Tags.Select(tag => new Tag { Key = tag.Key, Value = tag.Value ?? string.Empty }).ToList(),
                PinBypassed = transactionResponse.Emv.PinBypassed
            };

            // For a declined transaction that already has EMV tags, the three terminal action
            // codes are appended as extra tags. If the source had no tags, Tags is null and the
            // codes are not reported. These values are added as-is, so unlike the copied tags they
            // may be null.
            if (!transactionResponse.IsApproved)
            {
                if (Emv?.Tags != null && transactionResponse.Emv != null)
                {
                    Emv.Tags.Add(new Tag { Key = "TAC-Default", Value = transactionResponse.Emv.TerminalActionCodeDefault });
                    Emv.Tags.Add(new Tag { Key = "TAC-Denial", Value = transactionResponse.Emv.TerminalActionCodeDenial });
                    Emv.Tags.Add(new Tag { Key = "TAC-Online", Value = transactionResponse.Emv.TerminalActionCodeOnline });
                }
            }

            // These two checks are independent. Any other status leaves QuickChipMessage
            // untouched.
            if (transactionResponse.StatusCode == Shared.Common.TransactionFlowStatus.Cancelled)
            {
                QuickChipMessage = "Cancelled by Card Holder...";
            }
            if (transactionResponse.StatusCode == Shared.Common.TransactionFlowStatus.InitiatingTransaction)
            {
                QuickChipMessage = "Card Data collected: Waiting for final Amount";
            }
        }

        /// <summary>
        /// MarketCode has no DataMember attribute and is not set by UpdateResult. It is an input
        /// that GetPartialReversalLinkIfValid reads, so it must be assigned before links are built.
        /// </summary>
        public MarketCode MarketCode { get; set; }

        /// <summary>
        /// An approved transaction with a transaction ID gets the completion link first. It then
        /// may get partial reversal and incremental authorization links, and gets a reversal link
        /// only when the payment type is known. The forward link further down does not depend on
        /// that approval block.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var linkList = new List<ApiLink>();
            if (IsApproved && !string.IsNullOrEmpty(TransactionId))
            {
                linkList.Add(ApiLink.Create(ApiLink.AuthorizationCompletion.Link, TransactionId, WebRequest));
                GetPartialReversalLinkIfValid(linkList);
                GetIncrementalAuthLinkIfValid(linkList);

                if (PaymentType != PaymentType.Unknown)
                {
                    // Ensure the link gets set indepdently from the MarketCode
                    linkList.Add(ApiLink.Create(ApiLink.Reversal.Link, TransactionId, PaymentType, WebRequest));
                }
            }

            // Compares enum names as text, so the check works whichever enum type StatusCode has,
            // as long as the member is named ApprovedByMerchant. Every other status returns only
            // the links gathered above.
            if (!StatusCode.ToString().Equals(TransactionFlowStatus.ApprovedByMerchant.ToString())) return linkList;

            // If reading the request ID throws a NullReferenceException, the catch logs the error
            // and still adds the forward link, with a placeholder in place of the ID. A
            // merchant-approved response therefore always carries a forward link.
            try
            {
                var requestIdToForward = WebRequest.GetRequestId().ToString();
                var parameterBag = QueryParamBag
                    .CreateAndAppend("action", "forward")
                    .Append("requestIdToForward", requestIdToForward);
                linkList.Add(ApiLink.Create(ApiLink.Authorization.Link, parameterBag, WebRequest));
            }
            catch (NullReferenceException ex)
            {
                Log.Error("Unable to fully generate link for 'forward'. When trying to obtain requestId, the " + ex.Message + " was null.");
                var parameterBag = QueryParamBag
                    .CreateAndAppend("action", "forward")
                    .Append("requestIdToForward", "<data unavailable>");
                linkList.Add(ApiLink.Create(ApiLink.Authorization.Link, parameterBag, WebRequest));
            }

            return linkList;
        }

        /// <summary>
        /// Added for every card logo except the one excluded string, including a null logo.
        /// </summary>
        private void GetIncrementalAuthLinkIfValid(ICollection<ApiLink> linkList)
        {
            if (CardLogo != "Amex")
            {
                linkList.Add(ApiLink.Create(ApiLink.IncrementalAuthorization.Link, TransactionId, WebRequest));
            }
        }

        /// <summary>
        /// Needs both conditions. MarketCode must be one of the three listed industries, and
        /// CardLogo must not be the excluded brand. For example, HotelLodging with "Visa" adds the
        /// link, while any other market code never does.
        /// </summary>
        private void GetPartialReversalLinkIfValid(ICollection<ApiLink> linkList)
        {
            var lodgingAndIndustries = new[]
            {
                MarketCode.FoodRestaurant,
                MarketCode.AutoRental,
                MarketCode.HotelLodging
            };

            if (lodgingAndIndustries.Contains(MarketCode) && CardLogo != "Amex") 
            {
                linkList.Add(ApiLink.Create(ApiLink.PartialReversal.Link, TransactionId, WebRequest));
            }
        }

        /// <summary>
        /// A null DTO maps to null, which the DataMember setting then leaves out of the output.
        /// Otherwise the four fields are copied one for one.
        /// </summary>
        private NonFinancialCard NonFinacialCardMapping(NonFinancialCardDto nonFinancialCardDto)
        {
            return nonFinancialCardDto == null ? null : new NonFinancialCard
            {
                CardEntryMode = nonFinancialCardDto.CardEntryMode,
                Track1 = nonFinancialCardDto.Track1,
                Track2 = nonFinancialCardDto.Track2,
                Track3 = nonFinancialCardDto.Track3
            };
        }
    }
}
