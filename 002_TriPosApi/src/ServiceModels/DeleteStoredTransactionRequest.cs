/*
 * Defines the request for the DELETE route that marks one stored transaction for deletion, with
 * both the lane and the request ID carried as path segments of the URL. Through IReturn the
 * request is paired with DeleteStoredTransactionResponse, which carries the stored transaction
 * that was marked. The route's declared responses are 404 when no stored transaction matches and
 * 401 when the account credentials come from neither the request header nor the config file.
 */
namespace TriPos.Api.ServiceModels
{
    using System.Net;
    using System.Runtime.Serialization;
    using ServiceStack;
    using ServiceStack.DataAnnotations;
    using TriPos.Api.Common;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Provides the delete stored transaction request object.
    /// </summary>
    [DataContract(Name = "deleteStoredTransactionRequest")]
    [TriPosRoute("/v1/storedtransactions/{laneId}/{requestIDToDelete}", "DELETE", "storedtransactions", Summary = "Marks the given stored transaction for deletion")]
    [ApiResponse(HttpStatusCode.NotFound, "The stored transaction could not be found. No action taken, tripos returns an HTTP status code of 404.")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class DeleteStoredTransactionRequest : ApiRequest, IReturn<DeleteStoredTransactionResponse>
    {
        /// <summary>
        /// Gets or sets the request ID to delete.
        /// </summary>
        /// <value>The request ID to delete.</value>
        [DataMember(Name = "requestIDToDelete", IsRequired = true)]
        [ApiMember(Name = "requestIDToDelete", ParameterType = "path", IsRequired = true, DataType = "string", Description = "The request ID of the stored transaction")]
        [Description("The request ID of the stored transaction to delete.")]
        [Parameters(DefaultParam = "", Max = "32")]
        public string RequestIdToDelete { get; set; }

        /// <summary>
        /// Filled from the {laneId} route segment, so it can select a lane without a body. It has
        /// no Description or Parameters attributes, unlike RequestIdToDelete above.
        /// </summary>
        [DataMember(Name = "laneId")]
        public int LaneId { get; set; }
    }
}
