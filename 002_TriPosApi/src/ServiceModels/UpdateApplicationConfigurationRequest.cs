namespace TriPos.Api.ServiceModels
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Common;
    using Pipeline.Settings.Models;
    using SelfHostService.swagger;
    using ServiceStack;
    using ServiceStack.DataAnnotations;
    using Shared.Extensions;

    /// <summary>
    /// UpdateApplicationConfigurationRequest
    /// </summary>
    [TriPosRoute("/v1/configuration/application", "PUT", "applicationConfiguration", Summary = "Update application settings")]
    [DataContract(Name = "updateApplicationConfigurationRequest")]
    public class UpdateApplicationConfigurationRequest : ApiRequest, IValidatable, IReturn<UpdateApplicationConfigurationResponse>
    {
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
        [DataMember(Name = "pinPadIdleMessage", IsRequired = true)]
        [Description("Message to display on the PIN pad when it is idle.")]
        [Parameters(Max = "50")]
        public string PinPadIdleMessage { get; set; }

        /// <summary>
        /// Set to 'true' to be in Test/Certification mode or 'false' for Production mode.
        /// </summary>
        [DataMember(Name = "testMode", IsRequired = true)]
        [Description("Set to 'true' to be in Test/Certification mode or 'false' for Production mode.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string TestMode { get; set; }

        /// <summary>
        /// Sets the origins allowed to submit requests to triPOS using a comma
        /// separated string and HTTP prefix (Example: http://www.pos-one.example, http://www.pos-two.example).
        /// To disable CORS support set the corsAllowedOrigins to an emptry string.
        /// To enable CORS for all domains set corsAllowOrigins to '*'.
        /// </summary>
        [DataMember(Name = "corsAllowedOrigins")]
        [Description("Sets the origins allowed to submit requests to triPOS using a comma separated string and HTTP prefix (Example: http://www.pos-one.example, http://www.pos-two.example). To disable CORS support set the corsAllowedOrigins"
            + " to an emptry string. To enable CORS for all domains set corsAllowOrigins to '*'.")]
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
        [Parameters(Max = "5", DefaultParam = "false")]
        public string EnhancedLaneStatus { get; set; }

        /// <summary>
        /// Set to 'true' to enable POS system to support 'quick chip' transaction request.
        /// </summary>
        [DataMember(Name = "quickChip")]
        [Description("Set to 'true' to enable POS system to support 'quick chip' transaction request.")]
        [Parameters(Max = "5", DefaultParam = "false")]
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
        [Parameters(Max = "3", DefaultParam = "30")]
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

        /// <inheritdoc/>
        public IList<string> GetValidationErrors()
        {
            // Every failing check appends its own message and nothing returns early, so the caller
            // gets all problems at once; an empty list means the request passed.
            List<string> errors = new List<string>();

            // Null, empty and all-whitespace values count as missing and get the "required"
            // message rather than the "invalid value" one.
            if (string.IsNullOrWhiteSpace(this.TestMode))
            {
                errors.Add("Test mode is a required field and must be provided.");
            }
            else if (this.TestMode.ToLower() != "true" && this.TestMode.ToLower() != "false" && this.TestMode.ToLower() != "appconfig")
            {
                // Comparison is case-insensitive, so "TRUE" and "False" pass. "appconfig" is also
                // accepted even though the message lists only true and false.
                errors.Add("Test mode field does not have a valid value. Please use one of the following: true, false");
            }

            // Missing and out-of-range values are reported by separate checks, so a blank value
            // gets exactly one message and never the range message too.
            if (string.IsNullOrWhiteSpace(this.ExpressRequestTimeOut))
            {
                errors.Add("ExpressRequestTimeOut is a required field and must be provided.");
            }

            // A value that parses is accepted only from 40 to 65 inclusive, so "40" and "65" pass
            // while "39", "66", "4O" or "12.5" all fail. A failed parse and an out-of-range number
            // share one message.
            if (!string.IsNullOrWhiteSpace(this.ExpressRequestTimeOut))
            {
                int expressRequestTimeOut;
                if (!int.TryParse(this.ExpressRequestTimeOut, out expressRequestTimeOut) || (expressRequestTimeOut < 40) || (expressRequestTimeOut > 65))
                {
                    errors.Add("ExpressRequestTimeOut value must be between 40 and 65");
                }
            }

            // Unlike the other checks this one uses IsNullOrEmpty, so a whitespace-only reboot
            // time is still passed to ToRebootTime. An omitted reboot time is not an error.
            if (!string.IsNullOrEmpty(this.DefaultRebootTime))
            {
                try
                {
                    // The converted value is thrown away; the call only tests whether the string
                    // can be parsed.
                    this.DefaultRebootTime.ToRebootTime();
                }
                catch
                {
                    // Any exception from the conversion counts as an invalid format. The rejected
                    // text is echoed back so the caller can see what was received.
                    errors.Add(string.Format(
                        "Default reboot time provided {0} is invalid. Reboot time needs to be specified in the 24 hour HH:MM or HHMM format",
                        this.DefaultRebootTime));
                }
            }

            // Fields other than TestMode, ExpressRequestTimeOut and DefaultRebootTime are not
            // checked here, so their lengths and allowed values are not enforced by this method.
            return errors;
        }
    }
}
