/*
 * Defines the GET /v1/configuration/application contract: an empty request and a response that
 * carries the application settings as strings. Each setting has a serialized name, a maximum
 * length and a description used in the generated API documentation. The response links to both the
 * GET and the PUT application configuration routes, so a client can read the settings and then
 * update them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Configuration;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Has no members of its own; the route attribute alone binds it to the GET endpoint, and
    /// IReturn ties it to the response type for typed clients.
    /// </summary>
    [DataContract(Name = "getApplicationConfigurationRequest")]
    [TriPosRoute("/v1/configuration/application", "GET", "applicationConfiguration", Summary = "Retrieve application settings")]
    public class GetApplicationConfigurationRequest : ApiRequest, IReturn<GetApplicationConfigurationResponse>
    {
    }

    [DataContract(Name = "getApplicationConfigurationResponse")]
    public class GetApplicationConfigurationResponse : ApiResponse
    {
        public GetApplicationConfigurationResponse(IRequest webRequest) : base(webRequest)
        {
            // Sets the type discriminator written into the response body; it matches the data
            // contract name.
            Type = "getApplicationConfigurationResponse";
        }

        [DataMember(Name = "binFileName")]
        [Description("Location of BIN files to be loaded from disk")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "100", DefaultParam = "")]
        public string BinFileName { get; set; }

        [DataMember(Name = "pinPadIdleMessage")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "50", DefaultParam = "")]
        [Description("Message to display on the PIN pad when it is idle.")]
        public string PinPadIdleMessage { get; set; }

        /// <summary>
        /// Held as text rather than bool, so the value is passed through as 'true' or 'false', and
        /// the five-character limit fits either word.
        /// </summary>
        [DataMember(Name = "testMode")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "")]
        [Description("Set to 'true' to be in Test/Certification mode or 'false' for Production mode.")]
        public string TestMode { get; set; }

        [DataMember(Name = "corsAllowedOrigins")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "4096", DefaultParam = "")]
        [Description("Sets the origins allowed to submit requests to triPOS")]
        public string CorsAllowedOrigins { get; set; }

        /// <summary>
        /// A value such as 0230 for 2:30 AM fits the five-character limit; the string is not parsed
        /// here.
        /// </summary>
        [DataMember(Name = "defaultRebootTime")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "")]
        [Description("Default reboot time used if the reboot time is not specified under the pinpad section of lane configuration. Local time (HHMM in 24h format).")]
        public string DefaultRebootTime { get; set; }

        [DataMember(Name = "countryCode")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "3", DefaultParam = "")]
        [Description("Set to country where triPOS is being used. Valid values are 'Usa' and 'Can'")]
        public string CountryCode { get; set; }

        [DataMember(Name = "returnResponseBeforeCardRemoval")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "")]
        [Description("Set to true to have the request response returned before the user removes the EMV card")]
        public string ReturnResponseBeforeCardRemoval { get; set; }

        [DataMember(Name = "language")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "7", DefaultParam = "")]
        [Description("Set to default language triPOS should use. Valid values are 'English' and 'French'")]
        public string Language { get; set; }

        /// <summary>
        /// The only member in this response marked IsRequired; its two-character limit fits the
        /// documented 40 to 65 second range, for example '45'.
        /// </summary>
        [DataMember(Name = "expressRequestTimeOut", IsRequired = true)]
        [TriPos.SelfHostService.swagger.Parameters(Max = "2", DefaultParam = "")]
        [Description("Express request timeout, allowed values are 40 to 65 seconds.")]
        public string ExpressRequestTimeOut { get; set; }

        [DataMember(Name = "checkForPreReadId")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "")]
        [Description("Set to 'true' to enable POS system to support 'quickchip with PreReadId' transaction request.")]
        public string CheckForPreReadId { get; set; }

        /// <summary>
        /// Returns one link to the read route and one to the update route for application
        /// configuration, each built against the current request.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.ConfigurationApplicationGet.Link, this.WebRequest),
                ApiLink.Create(ApiLink.ConfigurationApplicationPut.Link, this.WebRequest)
            };
        }
    }
}
