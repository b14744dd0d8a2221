/*
 * Carries the result of a balance inquiry back to the caller. The constructor sets the serialized
 * type name. UpdateResult later lets the base class apply its shared fields, then copies card and
 * balance details from a TransactionProcessResponse. It takes the terminal ID from the host
 * configuration when one is given.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "balanceResponse")]
    public class BalanceResponse : BaseResponse
    {
        [DataMember(Name = "binAttributes")]
        [Description("Available binAttributes of card. <a href='../help/kb/cardBinAttributes.html'>more&raquo;</a>")]
        public System.Collections.Generic.Dictionary<string, bool> BinAttributes { get; set; } = new System.Collections.Generic.Dictionary<string, bool>();

        /// <summary>
        /// Forwards the web request to BaseResponse and sets Type to the same name used in this
        /// class's DataContract.
        /// </summary>
        public BalanceResponse(IRequest webRequest)
            : base(webRequest)
        {
            Type = "balanceResponse";
        }

        [DataMember(Name = "accountNumber")]
        [Description("The card account number.")]
        [Parameters(Max = "19", DefaultParam = "")]
        public string AccountNumber { get; set; }

        [DataMember(Name = "balanceAmount")]
        [Description("The balance of the gift card.")]
        [Parameters(Max = "13", DefaultParam = "")]
        public decimal? BalanceAmount { get; set; }

        [DataMember(Name = "balanceCurrencyCode")]
        [Description("The balance currency code.")]
        [Parameters(Max = "4", DefaultParam = "")]
        public string BalanceCurrencyCode { get; set; }

        [DataMember(Name = "binValue")]
        [Description("The BIN entry that matched the account number.")]
        [Parameters(Max = "6", DefaultParam = "")]
        public string BinValue { get; set; }

        [DataMember(Name = "cardLogo")]
        [Description("The card logo (e.g. Visa, Mastercard, etc).")]
        [Parameters(Max = "20", DefaultParam = "")]
        public string CardLogo { get; set; }

        [DataMember(Name = "entryMode")]
        [Description("Description of how card was entered: Keyed, Swiped, Chip.")]
        [Parameters(Max = "32", DefaultParam = "")]
        public string EntryMode { get; set; }

        [DataMember(Name = "expirationYear")]
        [Description("The card's expiration year. NOTE: Not all cards that support balance inquiry will have an expiration date.")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationYear { get; set; }

        [DataMember(Name = "expirationMonth")]
        [Description("The card's expiration month. NOTE: Not all cards that support balance inquiry will have an expiration date.")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationMonth { get; set; }

        [DataMember(Name = "paymentType")]
        [Description("Description of how card payment type: None, Credit, Debit.")]
        [Parameters(Max = "16", DefaultParam = "")]
        public string PaymentType { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction")]
        [Parameters(Max = "40", DefaultParam = "")]
        public string TerminalId { get; set; }

        [DataMember(Name = "giftPointsBalance")]
        [Description("This field provides gift points balance for Valutec gift/loyalty cards.")]
        [Parameters(Max = "9", DefaultParam = "")]
        public string GiftPointsBalance { get; set; }

        [DataMember(Name = "giftRewardLevel")]
        [Description("This field provides gift reward level for Valutec gift/loyalty cards.")]
        [Parameters(Max = "1", DefaultParam = "")]
        public string GiftRewardLevel { get; set; }

        [DataMember(Name = "ebtType")]
        [Description("The type of the EBT card")]
        [Parameters(Max = "16", DefaultParam = "")]
        public EbtTypeSelection? EBTType { get; set; }

        /// <summary>
        /// Copies the processor's result into this response; transactionResponse must not be null,
        /// because its members are read without a check.
        /// </summary>
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            // Lets BaseResponse fill its shared fields before the balance-specific fields below
            // are copied.
            base.UpdateResult(transactionResponse, hostConfig);
            // BalanceAmount is nullable, so a reply without a balance leaves it null rather than
            // zero.
            BalanceAmount = transactionResponse.BalanceAmount;
            BalanceCurrencyCode = transactionResponse.BalanceCurrencyCode;
            AccountNumber = transactionResponse.AccountNumber;
            BinValue = transactionResponse.BinValue;
            CardLogo = transactionResponse.CardLogo;
            // PaymentType and EntryMode are stored in their ToString form, so the payload carries
            // text rather than the source values.
            PaymentType = transactionResponse.PaymentType.ToString();
            EntryMode = transactionResponse.EntryMode.ToString();
            // Month and year are copied as-is and may be null, since not every card that supports
            // balance inquiry has an expiration date.
            ExpirationMonth = transactionResponse.ExpirationMonth;
            ExpirationYear = transactionResponse.ExpirationYear;
            // Replaces the empty default dictionary; if the transaction carries null here,
            // BinAttributes becomes null as well.
            BinAttributes = transactionResponse.BinAttributes;

            // Without a host configuration TerminalId is left unset, while every other field above
            // is still filled.
            if (hostConfig != null)
            {
                TerminalId = hostConfig.TerminalId;
            }
        }
    }
}
