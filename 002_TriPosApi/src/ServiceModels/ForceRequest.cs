/*
 * Request for GET /v1/force, answered with a ForceResponse that lists the force endpoints. Its
 * only field is an optional auto rental section, bound by the name autoRental.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using System.Xml.Serialization;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/force", "GET", "force", Summary = "Returns a the list of force endpoints")]
    [DataContract(Name = "forceRequest")]
    public class ForceRequest : ApiRequest, IReturn<ForceResponse>
    {
        [Description("The auto rental parameters to be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>")]
        [DataMember(Name = "autoRental")]
        public AutoRental AutoRental { get; set; }
    }
}
