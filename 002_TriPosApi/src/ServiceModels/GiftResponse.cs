/*
 * Response for the gift root, named giftResponse. GetApiLinks returns one link, to gift card
 * activation, built from the current request.
 */
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "giftResponse")]
    public class GiftResponse : ApiResponse
    {
        public GiftResponse(IRequest webRequest)
            : base(webRequest)
        {
            Type = "giftResponse";
        }

        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.GiftActivate.Link, WebRequest)
            };
        }
    }
}
