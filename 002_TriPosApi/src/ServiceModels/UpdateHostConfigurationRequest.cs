/*
 * Validates a host-settings update request and converts it to a HostSetting; the request carries
 * its driver as the HostDriverTypes enum. GetValidationErrors collects messages without throwing,
 * for a missing or unnamed driver and for a retry limit outside 1 to 4. CreateHostSettingFromThis
 * maps the request onto a new HostSetting and translates the driver by name into the separate
 * HostDrivers enum. Unlike the validator, it throws when that name has no match.
 */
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
    using Shared.Common;
    using Shared.Extensions;
    using Shared.Requests;

    /// <summary>
    /// UpdateHostConfigurationRequest
    /// </summary>
    [TriPosRoute("/v1/configuration/host", "PUT", "hostConfiguration", Summary = "Update host settings")]
    [DataContract(Name = "updateHostConfigurationRequest")]
    public class UpdateHostConfigurationRequest : ApiRequest, IValidatable, IReturn<UpdateHostConfigurationResponse>
    {
        /// <summary>
        /// The number of times to automatically retry a reversal after a failed interaction with the host.
        /// This must be a value between 1-4 (Default=1)
        /// </summary>
        [DataMember(Name = "autoReversalRetryLimit", IsRequired = true)]
        [Description("The number of times to automatically retry a reversal after a failed interaction with the host. This must be a value between 1-4 (Default=1)")]
        [Range(1, 4)]
        [Parameters(Max = "2", DefaultParam = "1")]
        public int AutoReversalRetryLimit { get; set; }

        /// <summary>
        /// Set to either 'Express' or 'Null'.
        /// Use Null to test without any connection to express.
        /// </summary>
        [DataMember(Name = "driver", IsRequired = true)]
        [Description("Set to either 'Express' or 'Null'. Use Null to test without any connection to express.")]
        [ApiAllowableValues("Driver", typeof(HostDriverTypes))]
        [Parameters(Max = "32")]
        public HostDriverTypes? Driver { get; set; }

        /// <summary>
        /// The Processor Name.
        /// Valid values are 'Gallaria', 'GallariaCanada', 'TSYS', 'FDCNashville' : for Quarevo, 'Paymentech' : for Chase, 'Global'.
        /// </summary>
        [DataMember(Name = "processor")]
        [Description("The Processor Name. Valid values are 'Gallaria', 'GallariaCanada', 'TSYS', 'FDCNashville' : for Quarevo, 'Paymentech' : for Chase, 'Global'.")]
        [Parameters]
        public ProcessorName Processor { get; set; }

        /// <inheritdoc/>
        public IList<string> GetValidationErrors()
        {
            var errors = new List<string>();

            // A missing driver gets the required message. The else branch runs only for a present
            // value and checks it by its name string, so a number with no member name, such as 99,
            // renders as "99" and is reported as invalid.
            if (!this.Driver.HasValue)
            {
                errors.Add(string.Format("driver is a required field. {0}", RequestValidation.GetValidEnumValuesMessage<HostDriverTypes>()));
            }
            else if (!Enum.IsDefined(typeof(HostDriverTypes), this.Driver.ToString()))
            {
                errors.Add(string.Format("driver field does not have a valid value. {0}", RequestValidation.GetValidEnumValuesMessage<HostDriverTypes>()));
            }

            // The two bounds are checked separately, but no value can fail both. An absent field
            // deserializes as the int default 0 and fails here, while 5 fails the next check.
            if (this.AutoReversalRetryLimit < 1)
            {
                errors.Add("autoReversalRetryLimit is an integer field and must be greater than or equal to 1.");
            }

            if (this.AutoReversalRetryLimit > 4)
            {
                errors.Add("autoReversalRetryLimit is an integer field and must be less than or equal to 4.");
            }

            // An empty list means the request passed every check.
            return errors;
        }

        /// <summary>
        /// Converts this object into a HostSetting object
        /// </summary>
        /// <returns></returns>
        public HostSetting CreateHostSettingFromThis()
        {
            HostDrivers hostDrivers;

            // The driver name is parsed case-insensitively into HostDrivers. A null Driver renders
            // as an empty string, so TryParse fails and the method throws. A parsed value is
            // accepted if it is a named HostDrivers member or if its text contains a comma.
            if (!Enum.TryParse(this.Driver.ToString(), true, out hostDrivers) || !(Enum.IsDefined(typeof(HostDrivers), hostDrivers) || (hostDrivers.ToString().Contains(","))))
            {
                throw new ArgumentException(
                    string.Format("Unable to map host request field 'driver'. {0}", RequestValidation.GetValidEnumValuesMessage<HostDriverTypes>()));
            }

            // ConvertTo copies properties with matching names onto a new HostSetting. Driver is
            // assigned afterwards because the request and the setting use two distinct driver enum
            // types.
            var hostSetting = this.ConvertTo<HostSetting>();

            hostSetting.Driver = hostDrivers;

            return hostSetting;
        }
    }
}
