/*
 * Defines the body of POST /v1/gift/unload, which removes funds from a gift card. Its public
 * fields come from GiftTransactionRequest, and IReturn<UnloadGiftResponse> ties the route to its
 * response type for ServiceStack clients.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;

namespace TriPos.Api.ServiceModels
{
  [DataContract (Name = "unloadGiftRequest")]
  [TriPosRoute ("/v1/gift/unload",
    "POST",
    "unloadGift",
    Notes = "This is used to remove funds from an existing active Valutec gift card.  The Unload is typically associated with a payment transaction at the POS register when the merchant wishes to decrease the balance of the card due to a cash.  This method could also be used to adjust the balance due to a processing or customer service issue.  This method will result in the card being deactivated, though the card can be re-activated and used again.",
    ExpressMethods = "GiftCardUnload",
    Summary = "Remove funds from a Valutec gift card"
  )]
  public class UnloadGiftRequest : GiftTransactionRequest, IReturn<UnloadGiftResponse>
  {
    /// <summary>
    /// Private and without DataMember, so neither this nor the next property is part of the
    /// serialized contract or bound from the request.
    /// </summary>
    private GiftProgramTypes GiftProgramType { get; set; }
    private String GiftCardProgram { get; set; }
  }
}
