namespace TriPos.Api.ServiceModels
{
    using System.Net;
    using System.Runtime.Serialization;
    using ServiceStack;
    using ServiceStack.DataAnnotations;
    using TriPos.Api.Common;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Object that stores the data provided on a request to cancel a pre-read transaction
    /// </summary>
    [DataContract(Name = "cancelTransactionRequest")]
    [TriPosRoute("/v1/cancel", "POST", "cancelTransaction", Notes = "Use cancel endpoint to cancel the PreRead transaction. See <a href='../help/kb/cancel.html'>cancel documentation</a> for more information.", Summary = "Cancel PreRead transaction at the lane level")]
    [ApiResponse(HttpStatusCode.BadRequest, "Returned if the laneId is not valid or the lane is already in use")]
    [ApiResponse(HttpStatusCode.InternalServerError, "Returned if the PIN pad is disconnected")]
    public class CancelTransactionRequest : ApiRequest, IReturn<CancelTransactionResponse>, ILaneLockingRequest
    {
        ///<summary>
        /// Gets or sets the ID of the lane to cancel the pre read transaction.
        /// </summary>
        [DataMember(Name = "laneId", IsRequired = true)]
        [Description("The desired lane ID.")]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }
    }
}
