/*
 * Declares the request DTO for POST /v1/gift/activate. It adds no members, so every input field
 * comes from GiftTransactionRequest, and the reply is typed as ActivateGiftResponse.
 */
using System.Runtime.Serialization;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.SelfHostService;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "activateGiftRequest")]
    [TriPosRoute("/v1/gift/activate", "POST", "activateGift", Summary = "Activates the given gift/loyalty card with the specified amount", ExpressMethods = "GiftCardActivate")]
    public class ActivateGiftRequest : GiftTransactionRequest, IReturn<ActivateGiftResponse>
    {
        public ActivateGiftRequest()
        {
        }
    }
}
