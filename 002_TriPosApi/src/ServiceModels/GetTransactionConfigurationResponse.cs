/*
 * Response for reading transaction configuration. The fields come from
 * BaseTransactionConfigurationResponse. This class adds only its Type name and links to read and
 * update the same settings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Utilities;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Get transaction configuration response.
    /// </summary>
    [DataContract(Name = "getTransactionConfigurationResponse")]
    public class GetTransactionConfigurationResponse : BaseTransactionConfigurationResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetTransactionConfigurationResponse" /> class.
        /// </summary>
        /// <param name="webRequest">Web request.</param>
        public GetTransactionConfigurationResponse(IRequest webRequest) : base(webRequest)
        {
            // Sets Type to match the DataContract name.
            Type = "getTransactionConfigurationResponse";
        }

        /// <inheritdoc />
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // Returns a fixed pair of links, the GET and the PUT for transaction configuration, on
            // every response.
            return new List<ApiLink>
            {
                ApiLink.Create(
                    ApiLink.ConfigurationTransactionGet.Link, WebRequest),
                ApiLink.Create(
                    ApiLink.ConfigurationTransactionPut.Link, WebRequest)
            };
        }
    }
}
