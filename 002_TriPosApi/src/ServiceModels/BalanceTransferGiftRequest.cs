namespace TriPos.Api.ServiceModels
{
    using System.Net;
    using System.Runtime.Serialization;
    using ServiceStack;
    using ServiceStack.DataAnnotations;
    using TriPos.Api.Common;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Provides the object details for a gift/loyalty balance transfer request.
    /// </summary>
    [TriPosRoute("/v1/gift/balanceTransfer", "POST", "balanceTransferGift", ExpressMethods = "GiftCardBalanceTransfer", Summary = "Transfer funds from one card to another", Notes = "Notes for the Valutec Gift program:<br> • Only one source (From) card can be used (AlternateCardNumber1).<br> • Source (From) card must be Active, and Destination (To) card must be Inactive. Upon a successful GiftCardBalanceTransfer request, the From card will automatically be Deactivated, and the To card will automatically be Activated.<br> Notes for the Gallaria Core Gift program:<br> • Up to three source (From) cards can be used.<br> • Source (From) cards must be Active, but Destination (To) cards may be Active or Inactive. Upon a successful GiftCardBalanceTransfer request, the From cards will automatically be Deactivated, and the To card will automatically be Activated (if not already previously Active).")]
    [DataContract(Name = "balanceTransferGiftRequest")]
    [ApiResponse(HttpStatusCode.BadRequest, "Returned if all the alternate card number fields are missing or empty.")]
    public class BalanceTransferGiftRequest : GiftTransactionRequest, IReturn<BalanceTransferGiftResponse>
    {
        /// <summary>
        /// Gets or sets the card number.
        /// </summary>
        [Description("Gift card number to transfer")]
        [DataMember(Name = "alternateCardNumber1", IsRequired = true)]
        [Parameters(DefaultParam = "", Max = "")]
        public string AlternateCardNumber1 { get; set; }

        /// <summary>
        /// Gets or sets the alternate card number2.
        /// </summary>
        [Description("Second gift card number to transfer")]
        [DataMember(Name = "alternateCardNumber2", IsRequired = false)]
        [Parameters(DefaultParam = "", Max = "")]
        public string AlternateCardNumber2 { get; set; }

        /// <summary>
        /// Gets or sets the alternate card number3.
        /// </summary>
        [Description("Third gift card number to transfer")]
        [DataMember(Name = "alternateCardNumber3", IsRequired = false)]
        [Parameters(DefaultParam = "", Max = "")]
        public string AlternateCardNumber3 { get; set; }
    }
}
