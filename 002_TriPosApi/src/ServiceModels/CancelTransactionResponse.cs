namespace TriPos.Api.ServiceModels
{
    using System;
    using System.Runtime.Serialization;

    using ServiceStack.Web;

    /// <summary>
    /// Object that stores the data from the cancel transaction response
    /// </summary>
    [DataContract(Name = "cancelTransactionResponse")]
    public class CancelTransactionResponse : ApiResponse
    {
        ///<summary>
        ///Create a response from a cancel request.
        ///</summary>
        ///<param name="webRequest">Request from a corresponding cancel transaction.</param>                  
        public CancelTransactionResponse(IRequest webRequest)
            : base(webRequest)
        {
            // The type name is fixed here so clients can tell this response apart from other
            // responses sharing the base class.
            this.Type = "cancelTransactionResponse";
        }

        /// <summary>
        /// Gets or sets a value of the response to the cancel request.
        /// </summary>
        [DataMember(Name = "resetRequestedOnDevice")]
        public bool ResetRequestedOnDevice { get; set; }
    }
}
