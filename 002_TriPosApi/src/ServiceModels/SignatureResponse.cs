/*
 * Returns the signature links that were handed to it as the response's link set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.Web;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name="signatureResponse")]
    public class SignatureResponse : ApiResponse
    {
        private readonly List<ApiLink> ApiLinks;

        public SignatureResponse(IRequest webRequest, List<ApiLink> links)
            : base(webRequest)
        {
            ApiLinks = links;
            Type = "signatureResponse";
        }

        /// <summary>
        /// Returns the same list instance the constructor received, with no copy or filtering.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            return ApiLinks;
        }
    }
}
