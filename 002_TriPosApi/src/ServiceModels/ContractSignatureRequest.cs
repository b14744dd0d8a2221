/*
 * Describes a GET request that shows a signature form on a lane's PIN pad, with a header, an
 * optional subheader and body text for the cardholder. IReturn<GetLaneSignatureResponse> names the
 * response type. The ApiResponse attribute documents an internal server error when the cardholder
 * does not answer in time. Unlike the barcode, token and idle requests, it does not implement
 * ILaneLockingRequest.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using System.Net;
using TriPos.Api.Common;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The serialized contract name is "scrollingTextSignatureRequest", not the class name.
    /// </summary>
    [DataContract(Name = "scrollingTextSignatureRequest")]
    [ApiResponse(HttpStatusCode.InternalServerError, "Returned if the cardholder doesn't respond within the specified amount of time.")]
    [TriPosRoute("/v1/signature/{laneId}", "GET", "laneSignature", Summary = "Displays the specified signature form")]
    public class ContractSignatureRequest : ApiRequest, IReturn<GetLaneSignatureResponse>
    {
        /// <summary>
        /// Header and Text are declared required in the API metadata, while SubHeader is optional.
        /// </summary>
        [Description("The PIN pad header text.")]
        [ApiMember(ParameterType = "query", IsRequired = true, DataType = "string", Name = "header", Description = "The header text to display to the cardholder.")]
        [DataMember(Name = "header")]
        [swagger.Parameters(Max = "256")]
        public string Header { get; set; }

        [Description("The PIN pad subheader text.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "subHeader", Description = "The subheader text to display to the cardholder.")]
        [DataMember(Name = "subHeader")]
        [swagger.Parameters(Max = "1000")]
        public string SubHeader { get; set; }

        [Description("The PIN pad prompt text.")]
        [ApiMember(ParameterType = "query", IsRequired = true, DataType = "string", Name = "text", Description = "The text to display to the cardholder.")]
        [DataMember(Name = "text")]
        [swagger.Parameters(Max = "1000")]
        public string Text { get; set; }

        /// <summary>
        /// The route also has a {laneId} segment, which binds to this property.
        /// </summary>
        [Description("The desired lane ID.")]
        [ApiMember(ParameterType = "query", IsRequired = true, DataType = "string", Name = "laneId", Description = "The lane ID.")]
        [DataMember(Name = "laneId")]
        [swagger.Parameters]
        public int LaneId { get; set; }
    }
}
