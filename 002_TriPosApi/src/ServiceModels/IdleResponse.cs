/*
 * Response to the idle request; it adds no members and only sets the type tag "idleResponse".
 */
using ServiceStack.Web;
using System.Runtime.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "idleResponse")]
    public class IdleResponse : ApiResponse
    {
        public IdleResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "idleResponse";
        }
    }
}
