/*
 * Response for the reboot endpoint: it carries only the base ApiResponse data plus a fixed type
 * tag.
 */
using ServiceStack.Web;
using System.Runtime.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "rebootLaneResponse")]
    public class RebootLaneResponse : ApiResponse
    {
        public RebootLaneResponse(IRequest webRequest)
            : base(webRequest)
        {
            this.Type = "rebootLaneResponse";
        }
    }
}
