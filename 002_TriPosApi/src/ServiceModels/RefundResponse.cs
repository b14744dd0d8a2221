/*
 * Shapes the refund result that goes back to the client. UpdateResult lets the base card response
 * fill in the common fields, then copies refund-specific data from the processing result: EMV
 * data, token, fee, gift balance and a QuickChip message. GetApiLinks then offers follow-up
 * actions: a reversal or void for approved refunds that have an ID, and a forward link for refunds
 * approved by the merchant.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TriPos.Shared.Common;
using ServiceStack;
using ServiceStack.Web;
using TriPos.Api.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Web;
using TriPos.Shared.Configuration;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "refundResponse")]
    public class RefundResponse : BaseCardResponse
    {
        public RefundResponse(IRequest webRequest)
            : base(webRequest)
        {
            Type = "refundResponse";
        }

        [DataMember(Name = "tokenId")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "100", DefaultParam = "")]
        [Description("The Token ID.")]
        public string TokenId { get; set; }

        [DataMember(Name = "tokenProvider")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "32", DefaultParam = "")]
        [Description("The Token Provider.")]
        public string TokenProvider { get; set; }

        [DataMember(Name = "quickChipMessage")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "500", DefaultParam = "")]
        [Description("The message unique to QuickChip pre-read functionality only.")]
        public string QuickChipMessage { get; set; }

        [DataMember(Name = "convenienceFeeAmount")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "10", DefaultParam = "")]
        [Description("The convenience fee amount.")]
        public decimal ConvenienceFeeAmount { get; set; }

        [DataMember(Name = "emv")]
        [Description("The fields used on the receipt for an EMV transaction. Null if the transaction was not EMV.")]
        public Emv Emv { get; set; }

        [DataMember(Name = "giftPointsBalance")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "9", DefaultParam = "")]
        [Description("This field provides gift points balance for Valutec gift/loyalty cards.")]
        public string GiftPointsBalance { get; set; }

        [DataMember(Name = "giftRewardLevel")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "1", DefaultParam = "")]
        [Description("This field provides gift reward level for Valutec gift/loyalty cards.")]
        public string GiftRewardLevel { get; set; }

        [DataMember(Name = "pinlessPosConversionIndicator", IsRequired = false)]
        [ApiAllowableValues("PinlessPosConversionIndicator", "Y = Converted to PINless Debit", "N = Not converted")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "1", DefaultParam = "")]
        [Description("Indicates whether the Credit card Refund transaction converted to a PINless Debit Card transaction.")]
        public string PinlessPosConversionIndicator { get; set; }

        /// <summary>
        /// Calls the base update first and then sets the refund fields, so a value set here
        /// replaces anything the base set for the same member.
        /// </summary>
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            base.UpdateResult(transactionResponse, hostConfig);

            Emv = transactionResponse.Emv.ConvertTo<Emv>();
            ConvenienceFeeAmount = transactionResponse.ConvenienceFeeAmount;
            CountryCode = transactionResponse.CountryCode;

            // The token ID is copied only when it is non-empty; an empty one leaves TokenId as it
            // was.
            if (!string.IsNullOrEmpty(transactionResponse.TokenId))
            {
                TokenId = transactionResponse.TokenId;
            }

            // A provider is reported only together with a token ID; a provider without a token
            // sets nothing.
            if (!string.IsNullOrEmpty(transactionResponse.TokenProvider) && !string.IsNullOrEmpty(transactionResponse.TokenId))
            {
                // Enum.Parse accepts a member name of TransactionTokenTypeDto, or a numeric
                // string, and the result is turned back into text; a value it cannot parse throws
                // ArgumentException.
                TokenProvider = Enum.Parse(typeof(TransactionTokenTypeDto), transactionResponse.TokenProvider.ToString()).ToString();
            }

            // Only cardholder cancellation and a completed swipe set a QuickChip message; any
            // other status leaves it unchanged.
            switch (transactionResponse.StatusCode)
            {
                case Shared.Common.TransactionFlowStatus.CancelledByCardholder:
                    QuickChipMessage = "Cancelled by Card Holder...";
                    break;
                case Shared.Common.TransactionFlowStatus.Swiped:
                    QuickChipMessage = "Card Data collected: Waiting for final Amount";
                    break;
            }

            GiftPointsBalance = transactionResponse.GiftPointsBalance;
            GiftRewardLevel = transactionResponse.GiftRewardLevel;
        }

        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // Links are collected in order: reversal or void first, then the forward link.
            var apiLinks = new List<ApiLink>();

            // Undo links need both an approval and a transaction ID to point at.
            if (IsApproved && !string.IsNullOrEmpty(TransactionId))
            {
                // Debit and gift refunds get a reversal link, which also carries the payment type,
                // while credit refunds get a void link.
                if (PaymentType == PaymentType.Debit || PaymentType == PaymentType.Gift)
                {
                    apiLinks.Add(ApiLink.Create(ApiLink.Reversal.Link, TransactionId, PaymentType, WebRequest));
                }

                if (PaymentType == PaymentType.Credit)
                {
                    apiLinks.Add(ApiLink.Create(ApiLink.Void.Link, TransactionId, WebRequest));
                }
            }

            // Compares by name, so the check holds whatever enum type StatusCode has; any status
            // other than ApprovedByMerchant gets no forward link.
            if (!StatusCode.ToString().Equals(TransactionFlowStatus.ApprovedByMerchant.ToString()))
            {
                return apiLinks;
            }

            try
            {
                // The forward link carries this request's own ID, so a later call with
                // action=forward names the refund stored by this request.
                var requestIdToFoward = WebRequest.GetRequestId().ToString();

                var paramBag = QueryParamBag.CreateAndAppend("action", "forward").Append("requestIdToForward", requestIdToFoward);

                apiLinks.Add(ApiLink.Create(ApiLink.Refund.Link, paramBag, WebRequest));
            }
            catch (NullReferenceException ex)
            {
                // A null reference while reading the request ID is logged and not rethrown, so the
                // response is still returned.
                Log.Error("Unable to fully generate link for 'forward'. When trying to obtain requestId, the " + ex.Message + " was null.");

                // The link is still added, with placeholder text in place of the ID.
                var paramBag = QueryParamBag.CreateAndAppend("action", "forward").Append("requestIdToForward", "<data unavailable>");

                apiLinks.Add(ApiLink.Create(ApiLink.Refund.Link, paramBag, WebRequest));
            }

            return apiLinks;
        }
    }
}
