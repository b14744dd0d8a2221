/*
 * Reads a Verifone pin pad's identity and configuration and writes configuration variables to it,
 * all as packets over the transport. On connection, SetConfigData blocks on a serial number block
 * query, forces VSD encryption, reads the country mode, and then resets the device while recording
 * every capability as false. Configuration variables are read with M40 packets and written with
 * M44 packets, with fields split by the transport's field separator. The 24-hour reboot time is
 * one such variable. It is converted from local time to UTC and written only when it differs from
 * the device value, and the write is followed by a reset and a reboot. ConfigureAsync applies the
 * reboot time only while Data.IsConfigured is false.
 */
namespace TriPos.PinPads.PaymentDevices.Verifone
{
    using System.Collections.Specialized;
    using System.Text;
    using System.Threading.Tasks;
    using System.Timers;
    using BeginningEvents;
    using Common;
    using Commands;
    using Commands.Reboot;
    using Commands.Reset;
    using Display;
    using Exceptions;
    using Shared.Common;
    using Shared.Extensions;
    using Shared.Logging;
    using Transport;
    using TriPos.Shared.Requests;
    using VeriFone.Requests.CXPI;
    using VeriFone.Responses.CXPI;

    /// <summary>
    /// VeriFone CXpiConfiguration
    /// </summary>
    public class CXpiConfiguration : XpiConfiguration
    {
        /// <summary>
        /// M44 command
        /// </summary>
        private const string M44Command = "M44";

        /// <summary>
        /// M44 minimum response field count
        /// </summary>
        private const int M44MinimumResponseFieldCount = 2;

        /// <summary>
        ///  M44 success code
        /// </summary>
        private const string M44Success = "00";

        /// <summary>
        /// *24hrreboot configuration
        /// </summary>
        private const string RebootTimeConfiguration = "*24hrreboot";


        /// <summary>
        /// M40 command
        /// </summary>
        private const string M40Command = "M40";

        /// <summary>
        /// M40 minimum response field count
        /// </summary>
        private const int M40MinimumResponseFieldCount = 2;

        /// <summary>
        /// VAR minimium config item count (e.g. VAR01 VAR02)
        /// </summary>
        private const int M40VarMinimumConfigItemCount = 2;

        /// <summary>
        /// Gets or sets the pin pad reboot.
        /// </summary>
        /// <value>
        /// The pin pad reboot.
        /// </value>
        protected IPinPadReboot pinPadReboot { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CXpiConfiguration" /> class.
        /// </summary>
        /// <param name="transport">The transport.</param>
        /// <param name="packetValidator">The packet validator.</param>
        /// <param name="requestHandler">The request handler.</param>
        /// <param name="reset">The reset.</param>
        /// <param name="display">The display.</param>
        public CXpiConfiguration(IPinPadTransport transport, IPacketValidator packetValidator, IRequestHandler requestHandler, IPinPadReset reset, IPinPadDisplay display, IPinPadReboot pinPadReboot) : base(transport, packetValidator, requestHandler, reset, display, pinPadReboot)
        {
            // SetRebootTimeAsync reboots through this property, while
            // ConfigureSecurityCodeClearAsync uses the base class's Reboot.
            this.pinPadReboot = pinPadReboot;
        }

        /// <summary>
        /// Sets the configuration data.
        /// </summary>
        /// <param name="requestGuid">The request globally unique identifier.</param>
        public override void SetConfigData(System.Guid requestGuid)
        {
            // A failed query surfaces as a PinPadException with the message "Unable to get device
            // info", thrown before Data is created or changed.
            var deviceInfoResponse = GetDeviceInfo().GetAwaiter().GetResult();
            // Data is created only when missing, so an existing instance keeps fields this method
            // does not overwrite, such as IsConfigured.
            if (Data == null)
            {
                Data = new ConfigData();
            }

            Data.EmvKernelVersion = deviceInfoResponse.EmvKernelVersion;
            Data.Model = deviceInfoResponse.Model;
            Data.OperatingSystemVersion = deviceInfoResponse.OperatingSystemVersion;
            Data.ApplicationVersion = deviceInfoResponse.ApplicationVersion;
            Data.SerialNumber = deviceInfoResponse.SerialNumber;
            Data.SecurityVersion = deviceInfoResponse.SecurityVersion;
            Data.PciVersion = deviceInfoResponse.PciVersion;
            // Encryption is set before the country mode and capabilities are read. A mismatch
            // throws after the identity fields above are already stored.
            this.SetEncryptionType().GetAwaiter().GetResult();
            Data.CountryMode = this.GetXpiCountryMode(requestGuid).GetAwaiter().GetResult();
            // GetCapabilities also assigns Data.Capabilities itself and resets the device before
            // returning.
            Data.Capabilities = this.GetCapabilities(requestGuid).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Requests VSD mode and checks the mode the device reports back. Any other reported mode
        /// throws instead of retrying.
        /// </summary>
        private async Task SetEncryptionType()
        {
            var encryptionMode = EncryptionMode.VSD;
            var requestClass = new SelectEncryptionModeRequest(encryptionMode);
            var response =
                    await this.WriteReadPacketAsync(requestClass.CreateRequestString(), this.NonUserInputTimeout).ConfigureAwait(false);
            var responseClass = new ReturnNewEncryptionModeResponse(response);
            if (responseClass.EncryptionMode != encryptionMode)
            {
                throw new PinPadException(PinPadErrorCode.Error, string.Format("VerifoneCXPI unable to set encryption mode to {0}. It is set to {1}.", encryptionMode, responseClass.EncryptionMode));
            }

            Log.Info(string.Format("VeriFoneCXPI: set device encryption type to {0}", responseClass.EncryptionMode));
        }
        /// <summary>
        /// Marks all five capabilities false and then resets the device with the caller's request
        /// id. If the reset throws, Data.Capabilities keeps its previous value.
        /// </summary>
        private async Task<System.Collections.Generic.Dictionary<DeviceCapabilities, bool>> GetCapabilities(System.Guid requestGuid)
        {
            var capabilities = new System.Collections.Generic.Dictionary<DeviceCapabilities, bool>();
            capabilities[DeviceCapabilities.CanDisplay] = false;
            capabilities[DeviceCapabilities.CanDoChoice] = false;
            capabilities[DeviceCapabilities.CanDoContactless] = false;
            capabilities[DeviceCapabilities.CanDoDataEntry] = false;
            capabilities[DeviceCapabilities.CanDoEMV] = false;
            await this.Reset.ResetAsync(requestGuid).ConfigureAwait(false);
            this.Data.Capabilities = capabilities;
            return capabilities;
        }

        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="PinPadException">Unable to get device info</exception>
        private async Task<PinPadConnectedEventArgs> GetDeviceInfo()
        {
            // Any failure, including one raised while parsing in the response constructor, is
            // logged and replaced by a generic PinPadException. The original exception appears
            // only in the log.
            try
            {
                SerialNumberBlockRequest requestClass = new SerialNumberBlockRequest();
                byte[] response =
                    await this.WriteReadPacketAsync(requestClass.CreateRequestString(), this.NonUserInputTimeout).ConfigureAwait(false);

                SerialNumberBlockResponse responseClass = new SerialNumberBlockResponse(response);

                return new PinPadConnectedEventArgs(responseClass.Model, responseClass.SerialNumber,
                    responseClass.ApplicationVersion, responseClass.OperatingSystemVersion,
                    responseClass.SecurityVersion, responseClass.EmvKernelVersion);
            }
            catch (System.Exception ex)
            {
                Log.Error("VerifoneXPI connection event", ex);
                throw new PinPadException(PinPadErrorCode.Error,
                    "Unable to get device info");
            }
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <returns>The serial number.</returns>
        public override string GetSerialNumber()
        {
            // Each call sends a fresh serial number block query rather than reading the cached
            // Data.SerialNumber.
            PinPadConnectedEventArgs deviceInfo = this.GetDeviceInfo().GetAwaiter().GetResult();
            return deviceInfo.SerialNumber;
        }

        /// <summary>
        /// Configures the security code clear.
        /// </summary>
        /// <exception cref="PinPadException">Unable to configure security code clear</exception>
        protected override async Task ConfigureSecurityCodeClearAsync(System.Guid requestGuid)
        {
            Log.Debug("VerifoneXPI checking CSVCCODECLR", requestGuid);
            string csvcCodeClr = await this.GetConfigurationAsync("CSVCCODECLR", requestGuid).ConfigureAwait(false);
            // Any value other than "1", including null, leads to a write and a reboot. An
            // already-set device costs only the one query.
            if (csvcCodeClr != "1")
            {
                Log.Debug("VerifoneXPI setting CSVCCODECLR", requestGuid);
                await this.SetConfigurationAsync("CSVCCODECLR", "1").ConfigureAwait(false);
                Log.Debug("VerifoneXPI waiting for reboot because of configuration change", requestGuid);
                await Reboot.RebootAsync(true, false, requestGuid).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Base configuration runs first. If SetRebootTimeAsync throws, IsConfigured stays false,
        /// so the next call tries the reboot time again.
        /// </summary>
        public override async Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            await base.ConfigureAsync(configurationBeginningEventArgs);

            if (!this.Data.IsConfigured)
            {
                await SetRebootTimeAsync(configurationBeginningEventArgs.RebootTime);
            }

            this.Data.IsConfigured = true;
        }

        /// <summary>
        /// Delegates with a null reset argument.
        /// </summary>
        public async Task SetRebootTimeAsync(System.TimeSpan rebootTime, bool waitForReboot = true)
        {
            await this.SetRebootTimeAsync(null, rebootTime, waitForReboot);
        }

        /// <summary>
        /// Compares the requested time, converted to UTC, with the device's stored value. The pad
        /// is written, reset and rebooted only when the two differ.
        /// </summary>
        public async Task SetRebootTimeAsync(IPinPadReset reset, System.TimeSpan rebootTime, bool waitForReboot = true)
        {
            Log.Debug("Setting the 24 hr reboot time.");
            System.TimeSpan requestedRebootTime = rebootTime;
            // An unreadable device value comes back as zero. A request that converts to 00:00 UTC
            // is then seen as unchanged and causes no reboot.
            System.TimeSpan currentRebootTime = await this.GetCurrentRebootTimeAsync();

            // The TimeSpan is treated as a local time of day on 2 January of year 1 and converted
            // to UTC, because the device stores the reboot time in UTC. For example, 03:00 local
            // at UTC-5 becomes 08:00. Time zones west of UTC can wrap past midnight, such as 22:00
            // becoming 03:00.
            System.DateTime timeAsUniversalTime = new System.DateTime(1, 1, 2).Add(rebootTime);
            // The built DateTime has Unspecified kind, so ToUniversalTime treats it as local time
            // in the machine's zone. Starting from day 2 leaves room to move backward east of UTC,
            // for example 01:00 at UTC+5 becoming 20:00 on day 1.
            timeAsUniversalTime = timeAsUniversalTime.ToUniversalTime();
            // TimeOfDay drops the date part, so a span of 25:00 added to the base date is kept
            // only as its clock time.
            var newRebootTime = timeAsUniversalTime.TimeOfDay;

            if (newRebootTime != currentRebootTime)
            {
                Log.Debug("VerifoneXPI setting *24hrreboot.");
                // TimeSpan.ToString writes a value such as 08:00:00, the same form TimeSpan.Parse
                // reads back in GetCurrentRebootTimeAsync.
                await this.SetConfigurationAsync(RebootTimeConfiguration, newRebootTime.ToString());

                // Guid.Empty is passed because this path has no request id. The write, then the
                // reset, then the reboot happen in that order.
                await this.Reset.ResetAsync(System.Guid.Empty).ConfigureAwait(false);

                Log.Debug("VerifoneXPI waiting for reboot because of 24 hour reboot time change.");
                await this.pinPadReboot.RebootAsync(waitForReboot, false).ConfigureAwait(false);
            }
            else
            {
                Log.Debug("No changes to 24 hour reboot time. Device will not reboot.");
            }
        }

        protected async Task<System.TimeSpan> GetCurrentRebootTimeAsync()
        {
            string currentRebootTimeString = await GetConfigurationAsync(RebootTimeConfiguration);

            try
            {
                // A null value becomes an empty string, so Parse raises the FormatException caught
                // below.
                return System.TimeSpan.Parse(currentRebootTimeString ?? string.Empty);
            }
            catch (System.FormatException)
            {
                // A value that cannot be parsed maps to 00:00:00.
                return new System.TimeSpan();
            }
        }

        /// <summary>
        /// Gets the configuration asynchronous.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException">
        /// VerifoneXPI M40 response is null
        /// </exception>
        protected async Task<string> GetConfigurationAsync(string variable)
        {
            // Takes the first returned entry by position, not by key. If the device returned no
            // non-blank field, the OrderedDictionary indexer throws ArgumentOutOfRangeException.
            var response = await this.GetConfigurationAsync(new string[] { variable }).ConfigureAwait(false);
            return response[0] as string;
        }

        /// <summary>
        /// Gets the configuration asynchronous.
        /// </summary>
        /// <param name="variables">The variables.</param>
        /// <returns></returns>
        /// <exception cref="TriPos.PinPads.PaymentDevices.Exceptions.PinPadException">VerifoneXPI M40 response is null</exception>
        protected async Task<OrderedDictionary> GetConfigurationAsync(string[] variables)
        {
            // Builds the request as "M40" followed by a field separator and each name, for example
            // M40, separator, *24hrreboot.
            StringBuilder commandBuilder = new StringBuilder(M40Command);
            foreach (var item in variables)
            {
                commandBuilder.Append(PinPadTransport.StringFs);
                commandBuilder.Append(item);
            }

            var rawResponse =
                await this.WriteReadPacketAsync(commandBuilder.ToString(), this.NonUserInputTimeout).ConfigureAwait(false);
            if (rawResponse == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI M40 response is null");
            }

            // The raw length is checked before decoding, so a reply shorter than "M40" fails
            // without being parsed.
            if (rawResponse.Length < M40Command.Length)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI M40 response len=" + rawResponse.Length);
            }

            string response = rawResponse.ToAsciiString();
            // Splits the ASCII text on character code 28. Field 0 is the command echo, and each
            // later field holds one name=value item.
            var responseParts = response.Split((byte)28, System.StringSplitOptions.None);
            if (responseParts.Length < M40MinimumResponseFieldCount)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI M40 response flds=" + responseParts.Length);
            }

            // The first field must echo M40, or the reply is rejected as the wrong type.
            if (responseParts[0] != M40Command)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI M40 response type=" + responseParts[0]);
            }

            // The capacity follows the request count, but keys are taken as the device returns
            // them, in response order.
            OrderedDictionary result = new OrderedDictionary(variables.Length);

            // Blank fields are skipped, so entries may not line up with the requested positions. A
            // repeated key makes OrderedDictionary.Add throw ArgumentException.
            for (int fieldIndex = 1; fieldIndex < responseParts.Length; fieldIndex++)
            {
                string field = responseParts[fieldIndex];
                if (!string.IsNullOrWhiteSpace(field))
                {
                    var configurationItem = field.Split("=", System.StringSplitOptions.None);
                    if (configurationItem.Length < 2)
                    {
                        // The logged index is zero-based among response fields. A field with no
                        // "=" is stored under its whole text with a null value.
                        Log.Warn("VerifoneXPI M40 response fieldIndex=" + (fieldIndex - 1) + " field=" + responseParts[fieldIndex]);
                        result.Add(configurationItem[0], null);
                    }
                    else
                    {
                        result.Add(configurationItem[0], configurationItem[1]);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Send a configuration to the Pin Pad using an XPI command.
        /// </summary>
        /// <param name="variables">Configuration variables to set</param>
        protected override async Task SetConfigurationAsync(OrderedDictionary variables)
        {
            // Builds "M44" followed by name=value pairs. The first pair follows the command
            // directly and later pairs are separated by the field separator, for example
            // M44CSVCCODECLR=1.
            StringBuilder commandBuilder = new StringBuilder(M44Command);
            foreach (System.Collections.DictionaryEntry item in variables)
            {
                // A builder longer than "M44" means a pair was already appended. An empty
                // dictionary sends the bare command.
                if (commandBuilder.Length > M44Command.Length)
                {
                    commandBuilder.Append(PinPadTransport.StringFs);
                }

                commandBuilder.Append(item.Key);
                commandBuilder.Append("=");
                commandBuilder.Append(item.Value);
            }

            // Passes the command length and a minimum of 2 fields as the checks the helper applies
            // to the reply.
            var responseParts =
                await this.WriteReadPacketFieldsWithChecksAsync(commandBuilder.ToString(), this.NonUserInputTimeout, M44Command.Length, M44MinimumResponseFieldCount).ConfigureAwait(false);

            if (responseParts[0] != M44Command)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneCXPI M44 response type=" + responseParts[0]);
            }

            for (int fieldIndex = 1; fieldIndex < responseParts.Length; fieldIndex++)
            {
                // Each status field must start with "00". For example, "00" passes and "01"
                // throws, with the zero-based variable index in the message.
                if (responseParts[fieldIndex] != M44Success && !responseParts[fieldIndex].StartsWith(M44Success))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneCXPI M44 response v=" + (fieldIndex - 1) + " fieldIndex=" + responseParts[fieldIndex]);
                }
            }
        }
    }
}
