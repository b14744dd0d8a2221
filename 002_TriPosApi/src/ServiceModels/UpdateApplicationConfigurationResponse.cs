namespace TriPos.Api.ServiceModels
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using SelfHostService.swagger;
    using ServiceStack;
    using ServiceStack.DataAnnotations;
    using ServiceStack.Web;

    /// <summary>
    /// UpdateApplicationConfigurationResponse
    /// </summary>
    [DataContract(Name = "updateApplicationConfigurationResponse")]
    public class UpdateApplicationConfigurationResponse : ApiResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateApplicationConfigurationResponse"/> class.
        /// </summary>
        /// <param name="webRequest"></param>
        public UpdateApplicationConfigurationResponse(IRequest webRequest)
            : base(webRequest)
        {
            // Type carries the contract name so clients can tell response kinds apart; it matches
            // the DataContract name above.
            this.Type = "updateApplicationConfigurationResponse";
        }

        /// <summary>
        /// Success message for application settings update.
        /// </summary>
        [DataMember(Name = "applicationUpdated")]
        [Description("Success message for application settings update.")]
        [Parameters(Max = "5")]
        public bool ApplicationUpdated { get; set; }

        /// <summary>
        /// Location of BIN files to be loaded from disk
        /// </summary>
        [DataMember(Name = "binFileName")]
        [Description("Location of BIN files to be loaded from disk")]
        [Parameters(Max = "100")]
        public string BinFileName { get; set; }

        /// <summary>
        /// Message to display on the PIN pad when it is idle.
        /// </summary>
        [DataMember(Name = "pinPadIdleMessage")]
        [Description("Message to display on the PIN pad when it is idle.")]
        [Parameters(Max = "50")]
        public string PinPadIdleMessage { get; set; }

        /// <summary>
        /// Set to 'true' to be in Test/Certification mode or 'false' for Production mode.
        /// </summary>
        [DataMember(Name = "testMode")]
        [Description("Set to 'true' to be in Test/Certification mode or 'false' for Production mode.")]
        [Parameters(Max = "5")]
        public string TestMode { get; set; }

        /// <summary>
        /// Sets the origins allowed to submit requests to triPOS
        /// </summary>
        [DataMember(Name = "corsAllowedOrigins")]
        [Description("Sets the origins allowed to submit requests to triPOS")]
        [Parameters(Max = "4096")]
        public string CorsAllowedOrigins { get; set; }

        /// <summary>
        /// Default reboot time used if the reboot time is not specified under the pinpad section of lane configuration.
        /// </summary>
        [DataMember(Name = "defaultRebootTime")]
        [Description("Default reboot time used if the reboot time is not specified under the pinpad section of lane configuration. Local time (HHMM in 24h format).")]
        [Parameters(Max = "5")]
        public string DefaultRebootTime { get; set; }

        /// <summary>
        /// Set to 'true' to have POS system able to see expanded/enhanced lane status indicators in response.
        /// </summary>
        [DataMember(Name = "enhancedLaneStatus")]
        [Description("Set to 'true' to have POS system able to see expanded/enhanced lane status indicators in response.")]
        [Parameters(Max = "5")]
        public string EnhancedLaneStatus { get; set; }

        /// <summary>
        /// Set to 'true' to enable POS system to support 'quick chip' transaction request.
        /// </summary>
        [DataMember(Name = "quickChip")]
        [Description("Set to 'true' to enable POS system to support 'quick chip' transaction request.")]
        [Parameters(Max = "5")]
        public string QuickChip { get; set; }

        /// <summary>
        /// Set to 'true' to enable POS system to support 'quickchip with PreReadId' transaction request.
        /// </summary>
        [DataMember(Name = "checkForPreReadId")]
        [Description("Set to 'true' to enable POS system to support 'quickchip with PreReadId' transaction request.")]
        [Parameters(Max = "5")]
        public string CheckForPreReadId { get; set; }

        /// <summary>
        /// Set to amount of time to wait until quick chip data is cleaned/wiped out (in seconds).
        /// </summary>
        [DataMember(Name = "quickChipDataLifetime")]
        [Description("Set to amount of time to wait until quick chip data is cleaned/wiped out (in seconds).")]
        [Parameters(Max = "3")]
        public string QuickChipDataLifetime { get; set; }

        /// <summary>
        /// Set to country where triPOS is being used. Valid values are 'Usa' and 'Can'
        /// </summary>
        [DataMember(Name = "countryCode")]
        [Description("Set to country where triPOS is being used. Valid values are 'Usa' and 'Can'")]
        [Parameters(Max = "3")]
        public string CountryCode { get; set; }

        /// <summary>
        /// Set to true to have the request response returned before the user removes the EMV card
        /// </summary>
        [DataMember(Name = "returnResponseBeforeCardRemoval")]
        [Description("Set to true to have the request response returned before the user removes the EMV card")]
        [Parameters(Max = "5")]
        public string ReturnResponseBeforeCardRemoval { get; set; }

        /// <summary>
        /// Set to default language triPOS should use. Valid values are 'English' and 'French'
        /// </summary>
        [DataMember(Name = "language")]
        [Description("Set to default language triPOS should use. Valid values are 'English' and 'French'")]
        [Parameters(Max = "7")]
        public string Language { get; set; }

        /// <summary>
        /// Express request timeout, allowed values are 40 to 65 seconds.
        /// </summary>
        [DataMember(Name = "expressRequestTimeOut", IsRequired = true)]
        [Description("Express request timeout, allowed values are 40 to 65 seconds.")]
        [Parameters(Max = "2")]
        public string ExpressRequestTimeOut { get; set; }

        /// <inheritdoc />
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // Both links point at the application configuration resource, so a client can read the
            // settings back or send another update. The links are built from the current web
            // request.
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.ConfigurationApplicationGet.Link, this.WebRequest),
                ApiLink.Create(ApiLink.ConfigurationApplicationPut.Link, this.WebRequest)
            };
        }
    }
}
