/*
 * Describes the reply to a server-settings update, echoing the three settings alongside a success
 * flag. The base ApiResponse is built from the incoming web request, and GetApiLinks supplies
 * links back to the server-configuration GET and PUT endpoints.
 */
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "updateServerConfigurationResponse")]
    public class UpdateServerConfigurationResponse : ApiResponse
    {
        public UpdateServerConfigurationResponse(IRequest webRequest) : base(webRequest)
        {
            // Fixes the Type string the base class exposes, so the payload names its own kind.
            Type = "updateServerConfigurationResponse";
        }

        [DataMember(Name = "listeningPort")]
        [Description("Listening port for service REST requests.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string ListeningPort { get; set; }


        [DataMember(Name = "useHttps")]
        [Description("Set to true to use HTTPS for service REST requests.  <a href='../help/kb/useHttps.html'>more»</a>")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string UseHttps { get; set; }


        [DataMember(Name = "clientPinPadListeningPort")]
        [Description("Listening port for incoming client pin pads.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string ClientPinPadListeningPort { get; set; }

        /// <summary>
        /// Serialized as serverSettingsUpdated, so the JSON name differs from the C# property name.
        /// </summary>
        [DataMember(Name = "serverSettingsUpdated")]
        [Description("Success value for updating server settings.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public bool ServerUpdated { get; set; }

        protected override IEnumerable<ApiLink> GetApiLinks()
        {
          // Each link is built against WebRequest, the request passed to the constructor.
          return new List<ApiLink>
          {
            ApiLink.Create(ApiLink.ConfigurationServerGet.Link, WebRequest),
            ApiLink.Create(ApiLink.ConfigurationServerPut.Link, WebRequest)
          };
        }
    }
}
