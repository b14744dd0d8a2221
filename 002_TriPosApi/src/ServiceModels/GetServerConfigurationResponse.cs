using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Utilities;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Get server configuration response.
    /// </summary>
    [DataContract(Name = "getServerConfigurationResponse")]
    public class GetServerConfigurationResponse : ApiResponse
    {
        /// <summary>
        /// Gets or sets the listening port.
        /// </summary>
        /// <value>The listening port.</value>
        [DataMember(Name="listeningPort")]
        [Description("Listening port for service REST requests.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string ListeningPort { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the service uses HTTPS.
        /// </summary>
        /// <value><c>true</c> if uses HTTPS; otherwise, <c>false</c>.</value>
        [DataMember(Name="useHttps")]
        [Description("Set to true to use HTTPS for service REST requests.  " +
                     "<a href='../help/kb/useHttps.html'>more»</a>")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string UseHttps { get; set; }

        /// <summary>
        /// Gets or sets the client pin pad listening port.
        /// </summary>
        /// <value>The client pin pad listening port.</value>
        [DataMember(Name="clientPinPadListeningPort")]
        [Description("Listening port for incoming client pin pads.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string ClientPinPadListeningPort { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetServerConfigurationResponse" /> class.
        /// </summary>
        /// <param name="webRequest">Web request.</param>
        public GetServerConfigurationResponse(IRequest webRequest) : base(webRequest)
        {
            // The type name matches the data contract name.
            Type = "getServerConfigurationResponse";
        }

        /// <inheritdoc />
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // Links to reading and updating the server settings, both built from the current
            // request.
            return new List<ApiLink>
            {
                ApiLink.Create(
                    ApiLink.ConfigurationServerGet.Link, WebRequest),
                ApiLink.Create(
                    ApiLink.ConfigurationServerPut.Link, WebRequest)
            };
        }
    }
}
