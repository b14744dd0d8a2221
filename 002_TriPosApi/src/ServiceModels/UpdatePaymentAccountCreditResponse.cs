/*
 * Builds the API response for updating a stored credit payment account. UpdateResult lets the base
 * class fill the common fields, then copies card and account details from the pipeline's
 * TransactionProcessResponse. It takes the terminal ID from the host configuration when one is
 * supplied. GetApiLinks offers follow-up operations on the payment account only once a
 * PaymentAccountId is known.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "updatePaymentAccountCreditResponse")]
    public class UpdatePaymentAccountCreditResponse : BaseResponse
    {
        /// <summary>
        /// Starts as an empty dictionary, but UpdateResult replaces it with whatever dictionary the
        /// transaction response holds, which may be null.
        /// </summary>
        [DataMember(Name = "binAttributes")]
        [Description("Available binAttributes of card. <a href='../help/kb/cardBinAttributes.html'>more&raquo;</a>")]
        public Dictionary<string, bool> BinAttributes { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Sets the Type string that identifies this response kind in the serialized output.
        /// </summary>
        public UpdatePaymentAccountCreditResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "updatePaymentAccountCreditResponse";
        }

        [DataMember(Name = "binValue")]
        [Description("The BIN entry that matched the account number. This field is only available when <code>updateCardData</code> is set to true in the request.")]
        [Parameters(Max = "6")]
        public string BinValue { get; set; }

        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other. This field is only available when <code>updateCardData</code> is set to true in the request.")]
        [Parameters(Max = "20")]
        public string CardLogo { get; set; }

        [DataMember(Name = "cardHolderName")]
        [Description("The cardholder name. This field is only available when <code>updateCardData</code> is set to true in the request.")]
        [Parameters(Max = "80")]
        public string CardHolderName { get; set; }

        [DataMember(Name = "entryMode")]
        [Description("Description of how card was entered. This field is only available when <code>updateCardData</code> is set to true in the request.")]
        [ApiAllowableValues(nameof(EntryMode), typeof(TransactionDataEntryMode))]
        [Parameters(Max = "32")]
        public string EntryMode { get; set; }

        [DataMember(Name = "expirationYear")]
        [Description("The card's expiration year. This field is only available when <code>updateCardData</code> is set to true in the request.")]
        [Parameters(Max = "2")]
        public string ExpirationYear { get; set; }

        [DataMember(Name = "expirationMonth")]
        [Description("The card's expiration month. This field is only available when <code>updateCardData</code> is set to true in the request.")]
        [Parameters(Max = "2")]
        public string ExpirationMonth { get; set; }

        [DataMember(Name = "paymentAccountId")]
        [Description("the payment account ID.")]
        [Parameters(Max = "50")]
        public string PaymentAccountId { get; set; }

        [DataMember(Name = "paymentAccountReferenceNumber")]
        [Description("the payment account reference number.")]
        [Parameters(Max = "50")]
        public string PaymentAccountReferenceNumber { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction.")]
        [Parameters(Max = "40")]
        public string TerminalId { get; set; }

        [DataMember(Name = "accountNumber")]
        [Description("The credit card number with the value masked except for the last 4. This field is only available when <code>updateCardData</code> is set to true in the request.")]
        [Parameters(Max = "19")]
        public string AccountNumber { get; set; }

        [DataMember(Name = "fsaCard")]
        [Description("Indicates whether the card used was a FSA card. This field is only available when <code>updateCardData</code> is set to true in the request.<br />Note: Maybe = No BIN entry to determine if FSA.")]
        [ApiAllowableValues(nameof(FsaCardUsed), typeof(FsaCardUsed))]
        [Parameters(Max = "32")]
        public string FsaCard { get; set; }

        /// <summary>
        /// The base call runs first. These assignments then fill the card fields, overwriting any
        /// matching values the base class may have set.
        /// </summary>
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            base.UpdateResult(transactionResponse, hostConfig);

            BinValue = transactionResponse.BinValue;
            // CardLogo comes from the response's PaymentBrand, since the two models name this
            // value differently.
            CardLogo = transactionResponse.PaymentBrand;
            CardHolderName = transactionResponse.CardHolderName;
            // EntryMode and FsaCard hold enum names as text, not numeric values.
            EntryMode = transactionResponse.EntryMode.ToString();
            PaymentAccountId = transactionResponse.PaymentAccountId;
            PaymentAccountReferenceNumber = transactionResponse.PaymentAccountReferenceNumber;
            ExpirationMonth = transactionResponse.ExpirationMonth;
            ExpirationYear = transactionResponse.ExpirationYear;
            AccountNumber = transactionResponse.AccountNumber;
            FsaCard = transactionResponse.FsaCard.ToString();
            BinAttributes = transactionResponse.BinAttributes;

            // With no host configuration, TerminalId keeps its prior value, which is null on a new
            // response.
            if (hostConfig != null)
                TerminalId = hostConfig.TerminalId;
        }

        /// <summary>
        /// Returns an empty list when PaymentAccountId is null or empty. Otherwise it adds five
        /// links in a fixed order: put, delete, sale, authorization and refund, each built from the
        /// same PaymentAccountId and web request.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var linkList = new List<ApiLink>();
            if (!string.IsNullOrEmpty(PaymentAccountId))
            {
                linkList.Add(ApiLink.Create(ApiLink.PaymentAccountPut.Link, PaymentAccountId, WebRequest));
                linkList.Add(ApiLink.Create(ApiLink.PaymentAccountDelete.Link, PaymentAccountId, WebRequest));
                linkList.Add(ApiLink.Create(ApiLink.PaymentAccountSale.Link, PaymentAccountId, WebRequest));
                linkList.Add(ApiLink.Create(ApiLink.PaymentAccountAuthorization.Link, PaymentAccountId, WebRequest));
                linkList.Add(ApiLink.Create(ApiLink.PaymentAccountRefund.Link, PaymentAccountId, WebRequest));
            }

            return linkList;
        }
    }
}
