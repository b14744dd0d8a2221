/*
 * Response type for the scrolling display that sets only its type tag on top of the base
 * ApiResponse data.
 */
using ServiceStack.Web;
using System.Runtime.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "scrollingDisplayResponse")]
    public class ScrollingDisplayResponse : ApiResponse
    {
        public ScrollingDisplayResponse(IRequest webRequest)
            : base(webRequest)
        {
            this.Type = "scrollingDisplayResponse";
        }
    }
}
