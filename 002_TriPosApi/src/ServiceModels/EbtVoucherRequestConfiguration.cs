namespace TriPos.Api.ServiceModels
{
    using System.Runtime.Serialization;
    using TriPos.Pipeline.Processes.Transactions;
    using TriPos.Shared.Mapper;

    /// <summary>
    /// Represents the EbtPurchaseRequestConfiguration section of a EbtPurchaseRequest 
    /// </summary>
    [DataContract(Name = "ebtVoucherRequestConfiguration")]
    public class EbtVoucherRequestConfiguration : RequestConfiguration
    {
        /// <summary>
        /// Gets or sets the allow partial approvals. Allows POS to trigger a partial approval of the transaction.
        /// In that case, the Partial Approval indicator is returned in the response.
        /// </summary>
        public bool? AllowPartialApprovals { get; set; }

        /// <summary>
        /// Provides a method for mapping data to the pipeline data transfer objects for this request
        /// </summary>
        /// <param name="transactionData">The transaction data being mapped</param>
        public override void MapToPipelineDataStructure(ITransactionData transactionData)
        {
            // Base settings are mapped first, then this class's own fields such as the
            // partial-approval flag are copied over the transaction data.
            base.MapToPipelineDataStructure(transactionData);
            transactionData.PopulateUsing(this);
        }
    }
}
