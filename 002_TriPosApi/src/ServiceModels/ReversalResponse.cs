/*
 * Models the result of a reversal, serialized as "reversalResponse" on top of the shared
 * BaseResponse fields. The attributes on each property set its JSON name and its documented
 * maximum length. The card, amount, token and gift-card values are plain settable properties for
 * the caller to fill after the reversal runs.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name="reversalResponse")]
    public class ReversalResponse : BaseResponse
    {
        public ReversalResponse(IRequest webRequest)
            : base(webRequest)
        {
            // Tags the payload so clients can tell this response type from others sharing the base
            // class.
            Type = "reversalResponse";
        }

        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other")]
        [Parameters(Max = "20")]
        public string CardLogo { get; set; }

        /// <summary>
        /// The fee and the total below are decimals, so their length limits apply only to the
        /// documented formatted width.
        /// </summary>
        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee amount.")]
        [Parameters(Max = "10")]
        public decimal ConvenienceFeeAmount { get; set; }

        /// <summary>
        /// Returned as text, unlike the enum the request carries, so the original payment type is
        /// echoed by name.
        /// </summary>
        [DataMember(Name = "paymentType")]
        [Description("Original card payment type: Credit, Debit, Gift, EBT")]
        [Parameters(Max = "16")]
        public string PaymentType { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction")]
        [Parameters(Max = "40")]
        public string TerminalId { get; set; }

        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [Parameters(Max = "12")]
        public decimal TotalAmount { get; set; }

        [DataMember(Name = "accountNumber")]
        [Description("The card account number.")]
        [Parameters(Max = "19")]
        public string AccountNumber { get; set; }

        /// <summary>
        /// EmitDefaultValue is true, so a zero balance is still written out rather than dropped
        /// from the JSON.
        /// </summary>
        [DataMember(Name = "balanceAmount", EmitDefaultValue = true)]
        [Description("The balance of the gift card.")]
        [Parameters(Max = "13")]
        public decimal BalanceAmount { get; set; }

        [DataMember(Name = "tokenId")]
        [Description("The Token ID.")]
        [Parameters(Max = "100")]
        public string TokenId { get; set; }

        [DataMember(Name = "tokenProvider")]
        [Description("The Token Provider.")]
        [Parameters(Max = "32")]
        public string TokenProvider { get; set; }

        /// <summary>
        /// Points and reward level are kept as strings, so any leading zeros survive serialization.
        /// </summary>
        [DataMember(Name = "giftPointsBalance")]
        [Description("This field provides gift points balance for Valutec gift/loyalty cards.")]
        [Parameters(Max = "9")]
        public string GiftPointsBalance { get; set; }

        [DataMember(Name = "giftRewardLevel")]
        [Description("This field provides gift reward level for Valutec gift/loyalty cards.")]
        [Parameters(Max = "1")]
        public string GiftRewardLevel { get; set; }
    }
}
