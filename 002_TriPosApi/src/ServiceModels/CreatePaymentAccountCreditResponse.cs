/*
 * Carries the result of storing a credit card as a payment account. The constructor tags the
 * response type, and UpdateResult maps card, account and processor details from a
 * TransactionProcessResponse plus the terminal ID from host configuration. GetApiLinks then offers
 * operations on the stored account. Callers build it from the current web request and then call
 * UpdateResult. The links depend on PaymentAccountId, so they stay empty until UpdateResult
 * supplies a non-empty ID. The string fields declared here are set in this class only by
 * UpdateResult and stay null until it runs.
 */
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Represents a response when creating a payment account using a credit card.
    /// </summary>
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    [DataContract(Name = "createPaymentAccountCreditResponse")]
    public class CreatePaymentAccountCreditResponse : BaseResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreatePaymentAccountCreditResponse"/> class.
        /// </summary>
        /// <param name="webRequest">Web request.</param>
        public CreatePaymentAccountCreditResponse(IRequest webRequest) : base(webRequest)
        {
            // Set after the base constructor has run, so it overrides any Type value assigned
            // there; it repeats this class's DataContract name.
            Type = "createPaymentAccountCreditResponse";
        }
        /// <summary>
        /// Gets or sets the bin values.
        /// </summary>
        /// <value>The bin values.</value>
        [DataMember(Name = "binAttributes")]
        [Description("Available binAttributes of card. <a href='../help/kb/cardBinAttributes.html'>more&raquo;</a>")]
        public Dictionary<string,bool> BinAttributes { get; set; } = new Dictionary<string, bool>();
        /// <summary>
        /// Gets or sets the bin value.
        /// </summary>
        /// <value>The bin value.</value>
        [DataMember(Name = "binValue")]
        [Description("The BIN entry that matched the account number.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "6", DefaultParam = "")]
        public string BinValue { get; set; }

        /// <summary>
        /// Gets or sets the card logo.
        /// </summary>
        /// <value>The card logo.</value>
        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "20", DefaultParam = "")]
        public string CardLogo { get; set; }

        /// <summary>
        /// Gets or sets the name of the card holder.
        /// </summary>
        /// <value>The name of the card holder.</value>
        [DataMember(Name = "cardHolderName")]
        [Description("The cardholder name.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "80", DefaultParam = "")]
        public string CardHolderName { get; set; }
        /// <summary>
        /// Gets or sets the entry mode.
        /// </summary>
        /// <value>The entry mode.</value>
        [DataMember(Name = "entryMode")]
        [Description("Description of how card was entered.")]
        [ApiAllowableValues("EntryMode", typeof(TransactionDataEntryMode))]
        [TriPos.SelfHostService.swagger.Parameters(Max = "32", DefaultParam = "")]
        public string EntryMode { get; set; }
        
        /// <summary>
        /// Gets or sets the expiration year.
        /// </summary>
        /// <value>The expiration year.</value>
        [DataMember(Name = "expirationYear")]
        [Description("The card's expiration year")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationYear { get; set; }

        /// <summary>
        /// Gets or sets the expiration month.
        /// </summary>
        /// <value>The expiration month.</value>
        [DataMember(Name = "expirationMonth")]
        [Description("The card's expiration month")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationMonth { get; set; }
        /// <summary>
        /// Gets or sets the payment account ID.
        /// </summary>
        /// <value>The payment account ID.</value>
        [DataMember(Name = "paymentAccountId")]
        [Description("the payment account ID.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "50", DefaultParam = "")]
        public string PaymentAccountId { get; set; }
        /// <summary>
        /// Gets or sets the payment account reference number.
        /// </summary>
        /// <value>The payment account reference number.</value>
        [DataMember(Name = "paymentAccountReferenceNumber")]
        [Description("the payment account reference number.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "50", DefaultParam = "")]
        public string PaymentAccountReferenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the terminal identifier.
        /// </summary>
        /// <value>The terminal identifier.</value>
        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "40", DefaultParam = "")]
        public string TerminalId { get; set; }

        /// <summary>
        /// UpdateResult copies this value unchanged; this class applies no masking of its own.
        /// </summary>
        [DataMember(Name = "accountNumber")]
        [Description("The credit card number with the value masked except for the last 4.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "19", DefaultParam = "")]
        public string AccountNumber { get; set; }

        /// <summary>
        /// Kept as text: UpdateResult stores the ToString result of the transaction's FsaCard
        /// value, while the allowable values are listed from the FsaCardUsed type.
        /// </summary>
        [DataMember(Name = "fsaCard")]
        [Description("Indicates whether the card used was a FSA card.<br />Note: Maybe = No BIN entry to determine if FSA.")]
        [ApiAllowableValues("FsaCardUsed", typeof(FsaCardUsed))]
        [TriPos.SelfHostService.swagger.Parameters(Max = "32", DefaultParam = "")]
        public string FsaCard { get; set; }

        /// <summary>
        /// Runs the base mapping first, then overwrites this class's fields. transactionResponse
        /// and its Processor must be non-null, since both are dereferenced directly. This
        /// response's Processor must already exist, because its members are assigned rather than
        /// the object replaced.
        /// </summary>
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            base.UpdateResult(transactionResponse, hostConfig);

            BinValue = transactionResponse.BinValue;
            CardLogo = transactionResponse.PaymentBrand;
            CardHolderName = transactionResponse.CardHolderName;
            // Stored as the ToString text of the transaction's entry mode to fit the string-typed
            // property.
            EntryMode = transactionResponse.EntryMode.ToString();
            PaymentAccountId = transactionResponse.PaymentAccountId;
            PaymentAccountReferenceNumber = transactionResponse.PaymentAccountReferenceNumber;
            ExpirationMonth = transactionResponse.ExpirationMonth;
            ExpirationYear = transactionResponse.ExpirationYear;
            AccountNumber = transactionResponse.AccountNumber;
            FsaCard = transactionResponse.FsaCard.ToString();
            // Processor results are copied field by field into the existing Processor object, so
            // any other members it holds keep their values.
            Processor.ExpressResponseCode = transactionResponse.Processor.ExpressResponseCode;
            Processor.ExpressResponseMessage = transactionResponse.Processor.ExpressResponseMessage;
            Processor.HostResponseCode = transactionResponse.Processor.HostResponseCode;
            Processor.HostResponseMessage = transactionResponse.Processor.HostResponseMessage;
            Processor.RawResponse = transactionResponse.Processor.RawResponse;
            
            // The source entries are copied into a new Logs list, so later changes to the source
            // do not show here. A null source leaves Processor.Logs as it was.
            if (transactionResponse.Processor.Logs != null)
                Processor.Logs = new Logs(transactionResponse.Processor.Logs);
            Processor.ProcessorRequestWasApproved = transactionResponse.Processor.ProcessorRequestWasApproved;
            Processor.ProcessorRequestFailed = transactionResponse.Processor.ProcessorRequestFailed;
            Processor.ProcessorReferenceNumber = transactionResponse.Processor.ProcessorReferenceNumber;
            
            // Replaces the initial empty dictionary with the transaction's own instance, so both
            // share one object. A null there makes BinAttributes null.
            BinAttributes = transactionResponse.BinAttributes;

            // Without a host configuration TerminalId keeps its current value.
            if (hostConfig != null)
            {
                TerminalId = hostConfig.TerminalId;
            }
        }

        /// <summary>
        /// Builds links from PaymentAccountId and the current web request only. A non-empty ID
        /// yields five links in order: update, delete, sale, authorization and refund, each aimed
        /// at that account. Otherwise it returns an empty list, never null.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            List<ApiLink> links = new List<ApiLink>();

            // Null and empty IDs both count as absent; a whitespace-only ID still produces all
            // five links.
            if (string.IsNullOrEmpty(PaymentAccountId) == false)
            {
                links.Add(ApiLink.Create(ApiLink.PaymentAccountPut.Link, PaymentAccountId, WebRequest));
                links.Add(ApiLink.Create(ApiLink.PaymentAccountDelete.Link, PaymentAccountId, WebRequest));
                links.Add(ApiLink.Create(ApiLink.PaymentAccountSale.Link, PaymentAccountId, WebRequest));
                links.Add(ApiLink.Create(ApiLink.PaymentAccountAuthorization.Link, PaymentAccountId, WebRequest));
                links.Add(ApiLink.Create(ApiLink.PaymentAccountRefund.Link, PaymentAccountId, WebRequest));
            }

            return links;
        }
    }
}
