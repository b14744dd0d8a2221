/*
 * Response for the configuration root. It names itself configurationResponse and offers links to
 * the application, host, lanes, server and transaction configuration areas.
 */
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "configurationResponse")]
    public class ConfigurationResponse : ApiResponse
    {
        public ConfigurationResponse(IRequest webRequest) : base(webRequest)
        {
            this.Type = "configurationResponse";
        }

        /// <summary>
        /// The list is fixed and built only from the current WebRequest, so every call returns the
        /// same five links in this order whatever the response state.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.ConfigurationApplicationGet.Link, WebRequest),
                ApiLink.Create(ApiLink.ConfigurationHostGet.Link, WebRequest),
                ApiLink.Create(ApiLink.ConfigurationLanesGet.Link, this.WebRequest),
                ApiLink.Create(ApiLink.ConfigurationServerGet.Link, WebRequest),
                ApiLink.Create(ApiLink.ConfigurationTransactionGet.Link, WebRequest),
            };
        }
    }
}
