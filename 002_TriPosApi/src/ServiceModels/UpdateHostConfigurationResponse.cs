namespace TriPos.Api.ServiceModels
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Pipeline.Settings.Models;
    using SelfHostService.swagger;
    using ServiceStack;
    using ServiceStack.DataAnnotations;
    using ServiceStack.Web;
    using Shared.Common;
    using Shared.Extensions;

    /// <summary>
    /// UpdateHostConfigurationResponse
    /// </summary>
    [DataContract(Name = "updateHostConfigurationResponse")]
    public class UpdateHostConfigurationResponse : ApiResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateHostConfigurationResponse"/> class.
        /// </summary>
        /// <param name="webRequest"></param>
        public UpdateHostConfigurationResponse(IRequest webRequest)
            : base(webRequest)
        {
            // The Type string matches the DataContract name above so clients can recognise this
            // response kind.
            this.Type = "updateHostConfigurationResponse";
        }

        /// <summary>
        /// The number of times to automatically retry a reversal after a failure
        /// </summary>
        [DataMember(Name = "autoReversalRetryLimit")]
        [Description("The number of times to automatically retry a reversal after a failure")]
        [Parameters(Max = "2")]
        public int AutoReversalRetryLimit { get; set; }

        /// <summary>
        /// The Processor Name.
        /// Valid values are 'Gallaria', 'GallariaCanada', 'TSYS', 'FDCNashville' : for Quarevo, 'Paymentech' : for Chase, 'Global'.
        /// </summary>
        [DataMember(Name = "processor")]
        [Description("The Processor Name. Valid values are 'Gallaria', 'GallariaCanada', 'TSYS', 'FDCNashville' : for Quarevo, 'Paymentech' : for Chase, 'Global'.")]
        [Parameters]
        public ProcessorName Processor { get; set; }

        /// <summary>
        /// Set to either 'Express' or 'Null'.
        /// Use Null to test without any connection to express.
        /// </summary>
        [DataMember(Name = "driver")]
        [Description("Set to either 'Express' or 'Null'. Use Null to test without any connection to express.")]
        [ApiAllowableValues("Driver", typeof(HostDriverTypes))]
        [Parameters(Max = "32")]
        public HostDriverTypes? Driver { get; set; }

        /// <summary>
        /// Success value for updating host settings.
        /// </summary>
        [DataMember(Name = "hostUpdated")]
        [Description("Success value for updating host settings.")]
        [Parameters(Max = "5")]
        public bool HostUpdated { get; set; }

        /// <summary>
        /// Populates response with values from HostSetting object.
        /// </summary>
        /// <param name="hostSetting">HostSetting</param>
        public void HostSettingToResponse(HostSetting hostSetting)
        {
            // A null setting adds an error to the response and returns early, so every other field
            // keeps its default value.
            if (hostSetting == null)
            {
                this.AddError("Error retrieving host settings information. Update may not have been successful", "");
                return;
            }
            // Fields are copied onto this response by matching names first; Driver is then
            // overwritten because HostDrivers and HostDriverTypes are different enums.
            this.PopulateWith(hostSetting);
            // The name is parsed ignoring case. A HostDrivers name with no HostDriverTypes match
            // gives null, not an exception.
            this.Driver = hostSetting.Driver.ToString().ToEnumOrNull<HostDriverTypes>(true);
        }

        /// <inheritdoc />
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // Both links point at the host configuration resource, for reading the settings back
            // or sending another update.
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.ConfigurationHostGet.Link, this.WebRequest),
                ApiLink.Create(ApiLink.ConfigurationHostPut.Link, this.WebRequest)
            };
        }
    }
}
