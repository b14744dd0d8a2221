using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Utilities;
using TriPos.Shared.Extensions;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Serial lane response.
    /// </summary>
    [DataContract(Name = "getSerialLaneResponse")]
    public class GetSerialLaneResponse : SerialLane
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetSerialLaneResponse" /> class.
        /// </summary>
        /// <param name="webRequest">Web request.</param>
        public GetSerialLaneResponse(IRequest webRequest) : base(webRequest)
        {
            // Overrides the type name set by SerialLane so the payload identifies this response.
            Type = "getSerialLaneResponse";
        }
    }
}
