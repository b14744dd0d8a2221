namespace TriPos.Api.ServiceModels
{
    using System.Runtime.Serialization;
    using ServiceStack;
    using TriPos.Api.Common;

    /// <summary>
    /// Represents a close gift request object
    /// </summary>
    [TriPosRoute("/v1/gift/close", "POST", "closeGift", ExpressMethods = "GiftCardClose" ,Summary = "Close a Valutec gift/loyalty card", Notes = "This is used to close an active Valutec gift/loyalty card and reduce its balance to $0.  Close may be used to either close a card due to fraudulent use, or, if the customer demands a refund, it may be used to provide a full cash refund of the remaining balance on the card.  Once this close request is complete, the gift/loyalty card number is closed and can no longer be used (i.e. cannot be re-activated).")]
    [DataContract(Name = "closeGiftRequest")]
    public class CloseGiftRequest : GiftTransactionRequest, IReturn<CloseGiftResponse>
    {
    }
}
