/*
 * Defines the GET /v1/configuration/host contract: an empty request and a response that reports
 * the reversal retry limit, the host driver and the processor. Like the application configuration
 * response, it links to both the GET and the PUT routes for the same resource.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Collections.Generic;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using ServiceStack;
using ServiceStack.Configuration;
using ServiceStack.Web;
using TriPos.Shared.Configuration;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{

    [DataContract(Name = "getHostConfigurationRequest")]
    [TriPosRoute("/v1/configuration/host", "GET", "hostConfiguration", Summary = "Get host settings")]
    public class GetHostConfigurationRequest : ApiRequest, IReturn<GetHostConfigurationResponse>
    {
    }

    /// <summary>
    /// Type is set in the constructor so that the body names its own contract.
    /// </summary>
    [DataContract(Name = "getHostConfigurationResponse")]
    public class GetHostConfigurationResponse : ApiResponse
    {
        public GetHostConfigurationResponse(IRequest webRequest)
            : base(webRequest)
        {
            Type = "getHostConfigurationResponse";
        }

        /// <summary>
        /// An integer count; the two-character documentation limit allows values up to 99.
        /// </summary>
        [DataMember(Name = "autoReversalRetryLimit")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "2", DefaultParam = "")]
        [Description("The number of times to automatically retry a reversal after a system failure")]
        public int AutoReversalRetryLimit { get; set; }

        /// <summary>
        /// Serialized from the HostDriverTypes enum, and ApiAllowableValues lists that enum's
        /// members as the documented choices.
        /// </summary>
        [DataMember(Name = "driver")]
        [ApiAllowableValues("Driver", typeof(HostDriverTypes))]
        [TriPos.SelfHostService.swagger.Parameters(Max = "32", DefaultParam = "")]
        [Description("Driver value of Host settings")]
        public HostDriverTypes Driver { get; set; }

        /// <summary>
        /// Enum; in this list 'FDCNashville' stands for Quarevo and 'Paymentech' for Chase.
        /// </summary>
        [DataMember(Name = "processor")]
        [Description("The Processor Name. Valid values are 'Gallaria', 'GallariaCanada', 'TSYS', 'FDCNashville' : for Quarevo, 'Paymentech' : for Chase, 'Global'.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "", DefaultParam = "")]
        public ProcessorName Processor { get; set; }

        /// <summary>
        /// Yields two links, one to read and one to update host settings, both built from the
        /// current request.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            return new List<ApiLink>
                {
                    ApiLink.Create(ApiLink.ConfigurationHostGet.Link, WebRequest),
                    ApiLink.Create(ApiLink.ConfigurationHostPut.Link, WebRequest)
                };
        }
    }
}
