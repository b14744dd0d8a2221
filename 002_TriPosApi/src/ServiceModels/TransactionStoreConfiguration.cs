/*
 * Describes the store-and-forward settings as a data contract serialized under the name
 * transactionStoreConfiguration, holding a store mode and an optional cap on the unprocessed
 * total.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
  [DataContract (Name = "transactionStoreConfiguration")]
  public class TransactionStoreConfiguration
  {
    /// <summary>
    /// Nullable, so an unset mode stays null rather than taking the enum's default member; the API
    /// docs list the allowed values from StoreForwardModeDto.
    /// </summary>
    [DataMember (Name = "storeMode", IsRequired = true)]
    [Description ("Allow triPOS to store transactions automatically upon losing connectivity, or merchant chooses to store on per request basis.")]
    [ApiAllowableValues (nameof ( StoreMode ), typeof ( StoreForwardModeDto ))]
    [Parameters (Max = "32", DefaultParam = "")]
    public StoreForwardModeDto? StoreMode { get; set; }

    /// <summary>
    /// Null leaves the cap unset; the limit applies to the running sum of unprocessed transactions,
    /// not to each one.
    /// </summary>
    [DataMember (Name = "unprocessedTotalAmountLimit")]
    [Description ("When storing, triPOS will decline any transaction that causes the sum of all unprocessed transactions to exceed this maxiumum amount.")]
    [Parameters (Max = "10", DefaultParam = "")]
    public decimal? UnprocessedTotalAmountLimit { get; set; }
  }
}
