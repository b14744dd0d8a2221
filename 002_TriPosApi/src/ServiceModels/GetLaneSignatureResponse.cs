using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Get signature response.
    /// </summary>
    [DataContract(Name = "getLaneSignatureResponse")]
    public class GetLaneSignatureResponse : ApiResponse
    {
        /// <summary>
        /// The lane ID.
        /// </summary>
        [Description("The lane ID.")]
        [DataMember(Name = "laneId")]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// The signature data returned from the pinpad.
        /// </summary>
        [DataMember(Name = "signature")]
        [Description("Signature data returned from the pinpad.")]
        public Signature Signature { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="GetLaneSignatureResponse" /> class.
        /// </summary>
        /// <param name="webRequest">Web request.</param>
        public GetLaneSignatureResponse(IRequest webRequest) : base(webRequest)
        {
            // Signature starts as an empty object so the response always carries a signature
            // member even when nothing was captured.
            Signature = new Signature();
            // The type name matches the data contract name.
            Type = "getLaneSignatureResponse";
        }

        
    }
}
