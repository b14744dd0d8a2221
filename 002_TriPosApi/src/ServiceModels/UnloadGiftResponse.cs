/*
 * Builds the response to a gift unload: it tags itself with the type name unloadGiftResponse, and
 * after the base class copies the shared processor results, it adds the transaction's total
 * amount.
 */
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System.Runtime.Serialization;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
  [DataContract(Name = "unloadGiftResponse")]
  public class UnloadGiftResponse : GiftTransactionResponse
  {
    public UnloadGiftResponse(IRequest webRequest) 
      : base(webRequest)
    {
      Type = "unloadGiftResponse";
    }

    [DataMember(Name = "totalAmount")]
    [Description("The total amount of the transaction.")]
    [Parameters(Max = "12", DefaultParam = "")]
    public decimal TotalAmount { get; set; }

    /// <summary>
    /// Private and without DataMember, so this and the next property are left out of the serialized
    /// response.
    /// </summary>
    private string GiftRewardLevel { get; set; }
    
    private string GiftPointsBalance { get; set; }

    public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
    {
      // Runs first so the shared gift fields are filled before the total is copied.
      base.UpdateResult(transactionResponse, hostConfig);

      TotalAmount = transactionResponse.TotalAmount;
    }
  }
}
