/*
 * Request for GET /v1/gift. It declares no fields beyond what ApiRequest provides and is answered
 * with a GiftResponse.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using ServiceStack.Web;
using System.Xml.Serialization;
using TriPos.Api.Common;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/gift", "GET", "gift", Summary = "Return the endpoints used to manage Gallaria & Valutec Gift Cards")]
    [DataContract(Name = "giftRequest")]
    public class GiftRequest : ApiRequest, IReturn<GiftResponse>
    {

    }

}
