/*
 * Carries the PUT body for changing the service's server settings: the REST listening port,
 * whether REST uses HTTPS, and the port for incoming client pin pads. ServiceStack routes it from
 * the attributes and pairs it with UpdateServerConfigurationResponse through IReturn.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/configuration/server", "PUT", "serverConfiguration", Summary = "Update server settings")]
    [DataContract(Name = "updateServerConfigurationRequest")]
    public class UpdateServerConfigurationRequest : ApiRequest, IReturn<UpdateServerConfigurationResponse>
    {
        [DataMember(Name = "listeningPort", IsRequired = true)]
        [Description("Listening port for service REST requests.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string ListeningPort { get; set; }

        /// <summary>
        /// Held as a string rather than a bool; this class does no parsing, and the documented
        /// default is "false".
        /// </summary>
        [DataMember(Name = "useHttps")]
        [Description("Set to true to use HTTPS for service REST requests.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string UseHttps { get; set; }

        [DataMember(Name = "clientPinPadListeningPort")]
        [Description("Listening port for incoming client pin pads. Leave blank if your configuration does not include client pin pads.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string ClientPinPadListeningPort { get; set; }
    }
}
