namespace TriPos.Api.ServiceModels
{
    using System.Runtime.Serialization;
    using ServiceStack;
    using ServiceStack.DataAnnotations;
    using ServiceStack.Web;
    
    /// <summary>
    /// Provides the delete stored transaction response object.
    /// </summary>
    [DataContract(Name = "deleteStoredTransactionResponse")]
    public class DeleteStoredTransactionResponse : ApiResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteStoredTransactionResponse" /> class.
        /// </summary>
        /// <param name="webRequest">Represents original request that we are constructing response from</param>
        public DeleteStoredTransactionResponse(IRequest webRequest)
            : base(webRequest)
        {
            // The type name is fixed here; the stored transaction itself is filled in later by
            // whoever builds the response.
            this.Type = "deleteStoredTransactionResponse";
        }

        /// <summary>
        /// Gets or sets the stored transaction marked for deletion.
        /// </summary>
        [DataMember(Name = "storedTransaction")]
        [Description("Stored transaction marked for deletion")]
        public StoredTransaction StoredTransaction { get; set; }
    }
}
