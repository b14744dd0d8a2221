namespace TriPos.PinPads.PaymentDevices.Verifone
{
    using System;
    using System.Collections.Specialized;
    using System.Text;
    using System.Threading.Tasks;
    using Configuration;
    using Exceptions;
    using Extensions;
    using Logging = Shared.Logging;
    using Shared.Common;
    using TriPos.Shared.Extensions;
    using Transport;
    using VeriFone;
    using VeriFone.Requests.CXPI;
    using VeriFone.Responses.CXPI;

    /// <summary>
    /// The Verifone XPI configuration.
    /// </summary>
    public class XpiConfiguration : TransportDevice, IConfiguration
    {
        /// <summary>
        /// The idle message length.
        /// </summary>
        private const int IdleMessageLength = 16;

        /// <summary>
        /// The M40 (get configuration) command.
        /// </summary>
        private const string M40Command = "M40";

        /// <summary>
        /// The minimum length of the M40 response fields.
        /// </summary>
        /// <remarks>
        /// The response will be a command with multiple sub-commands. Each sub-command will have a response,
        /// so 1 for the command plus 1 for each sub-command. So essentially 1 or more sub-commands. Zero sub-commands is invalid.
        /// </remarks>
        private const int M40MinimumResponseFieldCount = 2;

        /// <summary>
        /// The minimum number of config items to query when config items are variable.
        /// </summary>
        /// <remarks>
        /// The response will be a command with multiple sub-commands. Each sub-command will have a response,
        /// so 1 for the command plus 1 for each sub-command. So essentially 1 or more sub-commands. Zero sub-commands is invalid.
        /// </remarks>
        private const int M40VarMinimumConfigItemCount = 2;

        /// <summary>
        /// The M41 (set configuration) command.
        /// </summary>
        private const string M41Command = "M41";

        /// <summary>
        /// The minimum length of the M41 response fields.
        /// </summary>
        /// <remarks>
        /// The response will be a command with multiple sub-commands. Each sub-command will have a response,
        /// so 1 for the command plus 1 for each sub-command. So essentially 1 or more sub-commands. Zero sub-commands is invalid.
        /// </remarks>
        private const int M41MinimumResponseFieldCount = 2;

        /// <summary>
        /// The M41 success response.
        /// </summary>
        private const string M41Success = "1";

        /// <summary>
        /// The fragments are concatenated into messages. For example, VerifoneXPI + M40Command +
        /// PinPadExceptionInvalidResponseLength + 2 gives "VerifoneXPI M40 response len=2". The
        /// trailing space in this prefix separates it from the command.
        /// </summary>
        private const string VerifoneXPI = "VerifoneXPI ";
        private const string PinPadExceptionRestartMessage = VerifoneXPI + "has not responded after restart";
        private const string PinPadExceptionDeviceInfoNotFound = "Unable to get device info";
        private const string PinPadExceptionResponseNull = " response is null";
        private const string PinPadExceptionInvalidResponseLength = " response len=";
        private const string PinPadExceptionInvalidResponseField = " response flds=";
        private const string PinPadExceptionInvalidResponseType = " response type=";
        private const string PinPadExceptionInvalidResponse = " response v=";
        private const string PinPadExceptionFieldIndex = " fieldIndex=";

        /// <summary>
        /// The Z8 command.
        /// </summary>
        private const string Z8Command = "Z8";

        /// <summary>
        /// The file downloader to be used by this device.
        /// </summary>
        private readonly Common.IPinPadFileDownloader fileDownloader;

        /// <summary>
        /// Initializes a new instance of the <see cref="XpiConfiguration"/> class.
        /// </summary>
        /// <param name="transport">The transport object.</param>
        /// <param name="packetValidator">The packet validator.</param>
        /// <param name="requestHandler">The request handler.</param>
        /// <param name="reset">The Verifone Xpi Reset command.</param>
        /// <param name="display">The Verifone Xpi display</param>
        /// <param name="reboot">The Verifone Xpi Reboot command.</param>
        public XpiConfiguration(
            Transport.IPinPadTransport transport,
            Common.IPacketValidator packetValidator,
            Common.IRequestHandler requestHandler,
            Commands.Reset.IPinPadReset reset,
            Display.IPinPadDisplay display,
            Commands.Reboot.IPinPadReboot reboot)
            : base(transport, packetValidator, requestHandler)
        {
            this.Data = new ConfigData();
            this.Reset = reset;
            this.Reboot = reboot;
            this.Display = display;
            // EMV configuration shares this device's transport, validator and handler. It needs
            // Display, which is why Display is assigned on the line above.
            this.EmvConfig = new Configuration.VerifoneCXpiPinPadEmvConfig(transport, this.Display, packetValidator, requestHandler);
            this.fileDownloader = new VeriFone.VeriFonePinPadFileDownloader();
        }

        /// <summary>
        /// Gets or sets the set reset.
        /// </summary>
        /// <value>
        /// The set reset.
        /// </value>
        protected Commands.Reset.IPinPadReset Reset { get; set; }

        /// <summary>
        /// Gets or sets the reboot.
        /// </summary>
        /// <value>
        /// The reboot.
        /// </value>
        protected Commands.Reboot.IPinPadReboot Reboot { get; set; }

        /// <summary>
        /// Gets or sets the display.
        /// </summary>
        /// <value>The display.</value>
        protected Display.IPinPadDisplay Display { get; set; }

        /// <summary>
        /// Gets or sets the EMV configuration.
        /// </summary>
        /// <value>The pin pad EMV configuration.</value>
        protected Configuration.IPinPadEmvConfig EmvConfig { get; set; }

        /// <summary>
        /// Gets or sets the configuration data.
        /// </summary>
        /// <value>The configuration data.</value>
        public IConfigData Data { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this device is attended or unattended.
        /// </summary>
        /// <value><c>true</c> if this instance is unattended; otherwise, <c>false</c>.</value>
        public bool IsUnattended { get; set; }

        /// <summary>
        /// Gets or sets the idle prompt to display when this device is idle.
        /// </summary>
        /// <value>The idle prompt.</value>
        public string IdlePrompt { get; set; }

        /// <summary>
        /// Configures the device.
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The configuration event arguments.</param>
        /// <returns>A <see cref="Task" />.</returns>
        public virtual async Task ConfigureAsync(BeginningEvents.ConfigurationEvent configurationBeginningEventArgs)
        {
            // Every step of this configuration pass is logged and sent under Guid.Empty.
            Guid requestGuid = Guid.Empty;

            // The device setup runs only while Data reports not configured. The idle screen update
            // below runs on every call.
            if (!this.Data.IsConfigured)
            {
                // Disable the card reader.
                await this.DisableCardReaderUnlessCardReadRequestAsync().ConfigureAwait(false);

                // Reset to factory configuration.
                await this.Reset.ResetAsync(requestGuid, null, true).ConfigureAwait(false);
                await this.ConfigureSecurityCodeClearAsync(requestGuid).ConfigureAwait(false);
                if (configurationBeginningEventArgs.IsUnattended)
                {
                    // The fallback count is changed only for unattended devices. Attended devices
                    // keep the factory value.
                    await this.ConfigureFallbackAttemptCountAsync(requestGuid).ConfigureAwait(false);
                }

                await this.ConfigurePromptOTimeoutForPromptScreensAsync(requestGuid, configurationBeginningEventArgs.UserInputTimeout).ConfigureAwait(false);
                await this.ConfigureTTQ3onCamCoreAsync(requestGuid).ConfigureAwait(false);
                await this.ConfigureDTTQ3onCamCoreAsync(requestGuid).ConfigureAwait(false);
                await this.ConfigureLanguageOptionsAsync(requestGuid).ConfigureAwait(false);

                // EMV configuration runs after all device settings, and some of those settings
                // reboot the device.
                await this.ConfigurationAsync(configurationBeginningEventArgs, this.EmvConfig, requestGuid).ConfigureAwait(false);

                // Wait for the restart event using the transport
                bool restartEvent = await this.Reboot.WaitForRestartAsync(configurationBeginningEventArgs.UnitTest, requestGuid);

                if (!restartEvent)
                {
                    throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionRestartMessage);
                }

                // This is recorded only after the restart is confirmed.
                this.IsUnattended = configurationBeginningEventArgs.IsUnattended;
            }

            await this.UpdateIdleScreenAsync(configurationBeginningEventArgs, requestGuid).ConfigureAwait(false);

            // This is stored only after the idle text was sent. If the send throws, the prompt
            // stays unchanged, so the next call tries again.
            this.IdlePrompt = configurationBeginningEventArgs.IdlePrompt;
        }

        /// <summary>
        /// Updates the Idle Screen
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The configuration beginning event args.</param>
        /// <param name="requestGuid">The request GUID.</param>
        /// <returns>the response string back from the Z8 message</returns>
        private async Task<string> UpdateIdleScreenAsync(BeginningEvents.ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            // This stays null when no Z8 command is sent.
            string response = null;

            // change the text in the device's idle prompt
            if (this.Display != null && IdlePrompt != configurationBeginningEventArgs.IdlePrompt)
            {
                if (!string.IsNullOrWhiteSpace(configurationBeginningEventArgs.IdlePrompt))
                {
                    // replace any invalid characters with a space to the pin pad display
                    string validMessage = this.Display.SpacesForInvalidCharacters(configurationBeginningEventArgs.IdlePrompt);

                    StringBuilder newIdleString = new StringBuilder();

                    // format the idle screen's text to make it 2 line if it exceeds the singe line length
                    if (validMessage.Length > IdleMessageLength)
                    {
                        // Split into 16-character lines joined by the field separator. For 20
                        // characters, 20 / 16 = 1, so the loop runs twice: the first 16 characters
                        // plus a separator, then the last 4. For exactly 32 characters the last
                        // pass takes an empty substring, so the text ends with a separator.
                        // Exactly 16 characters is not over the limit and goes out as one line.
                        int numberOfCharacterSegments = validMessage.Length / IdleMessageLength;

                        for (int index = 0; index <= numberOfCharacterSegments; index++)
                        {
                            if (index == numberOfCharacterSegments)
                            {
                                newIdleString.Append(validMessage.Substring((index * IdleMessageLength), validMessage.Length - (IdleMessageLength * index)));
                            }
                            else
                            {
                                newIdleString.Append(validMessage.Substring((index * IdleMessageLength), IdleMessageLength));
                                newIdleString.Append(Transport.PinPadTransport.StringFs);
                            }
                        }
                    }
                    else
                    {
                        newIdleString.Append(validMessage);
                    }

                    // update the text on the idle prompt
                    var setIdleVoucherResponse = await this.WriteReadPacketAsync(Z8Command + newIdleString.ToString(), UserInputTimeout).ConfigureAwait(false);
                    response = setIdleVoucherResponse.ToAsciiString();
                }
                else
                {
                    // reset idle screen back to normal
                    var resetIdleVoucherResponse = await this.WriteReadPacketAsync(Z8Command + Transport.PinPadTransport.StringFs, UserInputTimeout).ConfigureAwait(false);
                    response = resetIdleVoucherResponse.ToAsciiString();
                }
            }

            return response;
        }

        /// <summary>
        /// Configurations the specified configuration beginning event arguments.
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The configuration beginning event arguments.</param>
        /// <param name="emvConfig">The configuration task.</param>
        /// <param name="requestGuid">The request unique identifier.</param>
        /// <returns>A <see cref="Task{Boolean}"/>.</returns>
        public virtual async Task<bool> ConfigurationAsync(BeginningEvents.ConfigurationEvent configurationBeginningEventArgs, Configuration.IPinPadEmvConfig emvConfig, Guid requestGuid)
        {
            // Full EMV configuration needs both a configuration object and either EMV or
            // contactless MSD enabled.
            if (configurationBeginningEventArgs.EmvConfiguration != null)
            {
                if (configurationBeginningEventArgs.EmvEnabled || configurationBeginningEventArgs.ContactlessMsd)
                {
                    await emvConfig.ConfigEmvAsync(configurationBeginningEventArgs, requestGuid).ConfigureAwait(false);
                }
            }

            // For certain tasks this command is required to be reset explicitly
            if (emvConfig.RebootDevice)
            {
                emvConfig.RebootDevice = false;
                await this.Reboot.RebootAsync(false, false, requestGuid);
            }

            // The optional flags are configured whether or not the full EMV configuration above
            // ran.
            bool isConfigured = await emvConfig.ConfigureEmvOptionalFlagsAsync(configurationBeginningEventArgs, requestGuid).ConfigureAwait(false);

            return isConfigured;
        }

        /// <summary>
        /// Configures the security code clear into the right mode.
        /// </summary>
        /// <param name="requestGuid">The request unique identifier.</param>
        protected virtual async Task ConfigureSecurityCodeClearAsync(Guid requestGuid)
        {
            Logging.Log.Debug("VerifoneXPI checking XPISVCCODECLR", requestGuid);
            string response = await this.GetConfigurationAsync("XPISVCCODECLR", requestGuid).ConfigureAwait(false);
            // M41Success ("1") doubles here as the wanted value of the setting.
            if (response != M41Success)
            {
                Logging.Log.Debug("VerifoneXPI setting XPISVCCODECLR", requestGuid);
                await this.SetConfigurationAsync("XPISVCCODECLR", M41Success).ConfigureAwait(false);
                Logging.Log.Debug("VerifoneXPI waiting for reboot because of configuration change", requestGuid);
                // This setting change is followed by a reboot. The ICCERR and PROMPTO changes
                // below are not.
                await this.Reboot.RebootAsync(true, false, requestGuid).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Configures the ICC fallback attempt count to zero;.
        /// </summary>
        /// <param name="requestGuid">The request unique identifier.</param>
        protected virtual async Task ConfigureFallbackAttemptCountAsync(Guid requestGuid)
        {
            Logging.Log.Debug("VerifoneXPI checking ICCERR", requestGuid);
            string response = await this.GetConfigurationAsync("ICCERR", requestGuid).ConfigureAwait(false);
            // The value is compared as text, so only "0" counts as already set.
            if (response != "0")
            {
                Logging.Log.Debug("VerifoneXPI setting ICCERR", requestGuid);
                await this.SetConfigurationAsync("ICCERR", "0").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Configures the amount of time to wait for any interaction on a PROMPT screen.
        /// </summary>
        /// <param name="requestGuid">The request unique identifier.</param>
        /// <param name="userInputTimeout">Timeout to wait for any interaction on a PROMPT screen on the PINpad</param>
        protected virtual async Task ConfigurePromptOTimeoutForPromptScreensAsync(Guid requestGuid, int userInputTimeout)
        {
            Logging.Log.Debug("VerifoneXPI checking PROMPTO", requestGuid);
            // The timeout is in milliseconds, converted to whole seconds by integer division:
            // 30000 gives "30", 1500 gives "1", anything under 1000 gives "0". The device value is
            // compared as text, so any different spelling of the same number causes a set.
            string promptOPropertyValue = (userInputTimeout / 1000).ToString();
            string response = await this.GetConfigurationAsync("PROMPTO", requestGuid).ConfigureAwait(false);
            if (response != promptOPropertyValue)
            {
                Logging.Log.Debug("VerifoneXPI setting PROMPTO", requestGuid);
                await this.SetConfigurationAsync("PROMPTO", promptOPropertyValue).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Configures the language list.
        /// </summary>
        /// <param name="requestGuid">The request unique identifier.</param>
        protected virtual async Task ConfigureLanguageOptionsAsync(Guid requestGuid)
        {
            Logging.Log.Debug("VerifoneXPI checking LANGLIST", requestGuid);
            // Joining a single value returns it unchanged, so this is "en".
            string langListPropertyValue = string.Join(string.Empty, "en");

            string response = await this.GetConfigurationAsync("LANGLIST", requestGuid).ConfigureAwait(false);
            if (response != langListPropertyValue)
            {
                Logging.Log.Debug("VerifoneXPI setting LANGLIST", requestGuid);
                await this.SetConfigurationAsync("LANGLIST", langListPropertyValue).ConfigureAwait(false);
                await this.Reboot.RebootAsync(true, false, requestGuid).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Configures the TTQ3 field on Cam Core when processing mag insertion EMV transactions.
        /// </summary>
        /// <param name="requestGuid">The request unique identifier.</param>
        protected virtual async Task ConfigureTTQ3onCamCoreAsync(Guid requestGuid)
        {
            Logging.Log.Debug("VerifoneXPI checking CAMCORE.INI TTQ3 value", requestGuid);
            string propertyValue = "34000000";

            string response = await this.GetConfigurationAsync("TTQ3", requestGuid).ConfigureAwait(false);
            // This is a literal text comparison, so letter case and leading zeros must match
            // exactly.
            if (response != propertyValue)
            {
                Logging.Log.Debug("VerifoneXPI setting TTQ3 value on CAMCORE.INI", requestGuid);
                await this.SetConfigurationAsync("TTQ3", propertyValue).ConfigureAwait(false);
                await this.Reboot.RebootAsync(true, false, requestGuid).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Configures the DTTQ3 field on Cam Core when processing manual entry EMV transactions.
        /// </summary>
        /// <param name="requestGuid">The request unique identifier.</param>
        protected virtual async Task ConfigureDTTQ3onCamCoreAsync(Guid requestGuid)
        {
            Logging.Log.Debug("VerifoneXPI checking CAMCORE.INI DTTQ3 value", requestGuid);
            string propertyValue = "34000000";

            string response = await this.GetConfigurationAsync("DTTQ3", requestGuid).ConfigureAwait(false);
            if (response != propertyValue)
            {
                Logging.Log.Debug("VerifoneXPI setting DTTQ3 value on CAMCORE.INI", requestGuid);
                await this.SetConfigurationAsync("DTTQ3", propertyValue).ConfigureAwait(false);
                await this.Reboot.RebootAsync(true, false, requestGuid).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Disable use of the card reader.
        /// </summary>
        protected async Task DisableCardReaderUnlessCardReadRequestAsync()
        {
            // This only writes. No response is read or checked.
            await this.WritePacketAsync("Q44").ConfigureAwait(false);
        }

        /// <summary>
        /// Get Xpi Country Mode Setting
        /// </summary>
        /// <param name="requestGuid">The request unique identifier.</param>
        /// <returns>CountryCode.</returns>
        public async Task<CountryCode> GetXpiCountryMode(Guid requestGuid)
        {
            CountryCode countryCode = CountryCode.Usa;

            try
            {
                string response = await this.GetConfigurationAsync("COUNTRY", requestGuid).ConfigureAwait(false);
                // Only "CANADA", in any letter case, selects Canada. Every other value gives Usa.
                if (response.ToUpper() == "CANADA")
                {
                    countryCode = CountryCode.Can;
                }

                Logging.Log.Info($"VeriFoneXPI country mode set to {countryCode.ToString()}", requestGuid);
            }
            catch (Exception ex)
            {
                Logging.Log.Error("VeriFoneXPI error getting country mode", ex, requestGuid);
            }

            return countryCode;
        }

        /// <summary>
        /// Get device information, such as serial number, firmware versions, etc.
        /// </summary>
        /// <returns>
        /// A <see cref="Task{TResult}" />.
        /// </returns>
        private async Task<Transport.PinPadConnectedEventArgs> GetDeviceInfoAsync()
        {
            try
            {
                var serialNumberBlockRequest = new VeriFone.Requests.CXPI.SerialNumberBlockRequest();
                var serialNumberBlockResponseMessage = await this.WriteReadPacketAsync(serialNumberBlockRequest.CreateRequestString(), NonUserInputTimeout).ConfigureAwait(false);
                var serialNumberBlockResponse = new VeriFone.Responses.CXPI.SerialNumberBlockResponse(serialNumberBlockResponseMessage);

                return new Transport.PinPadConnectedEventArgs(
                    serialNumberBlockResponse.Model,
                    serialNumberBlockResponse.SerialNumber,
                    serialNumberBlockResponse.ApplicationVersion,
                    serialNumberBlockResponse.OperatingSystemVersion,
                    serialNumberBlockResponse.SecurityVersion,
                    serialNumberBlockResponse.EmvKernelVersion);
            }
            catch (Exception ex)
            {
                Logging.Log.Error("VerifoneXPI connection event", ex);
                throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionDeviceInfoNotFound);
            }
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <returns>The serial number as a string.</returns>
        /// <exception cref="Exception">If this PINpad device does not have proper configuration and correct identity representation,
        /// we'll throw an exception instead of return empty string, thus any task with this exception would need to abort and fail.</exception>
        /// <summary>
        /// Reads the device identity and country mode into Data.
        /// </summary>
        public virtual void SetConfigData(Guid requestGuid)
        {
            // This blocks the calling thread until the device replies. GetResult rethrows the
            // original PinPadException, not an AggregateException.
            var deviceInfo = this.GetDeviceInfoAsync().GetAwaiter().GetResult();
            if (Data == null)
            {
                Data = new ConfigData();
            }

            Data.EmvKernelVersion = deviceInfo.EmvKernelVersion;
            Data.Model = deviceInfo.Model;
            Data.OperatingSystemVersion = deviceInfo.OperatingSystemVersion;
            Data.ApplicationVersion = deviceInfo.ApplicationVersion;
            Data.SerialNumber = deviceInfo.SerialNumber;
            Data.SecurityVersion = deviceInfo.SecurityVersion;
            // PciVersion is not among the constructor arguments above, so this copies whatever the
            // event args hold for it.
            Data.PciVersion = deviceInfo.PciVersion;
            // This cannot throw, because GetXpiCountryMode catches its own errors.
            Data.CountryMode = this.GetXpiCountryMode(requestGuid).GetAwaiter().GetResult();
        }

        public virtual string GetSerialNumber()
        {
            // This throws PinPadException when the device info cannot be read, rather than
            // returning an empty serial number.
            var pinpPadConnectedEventArgs = this.GetDeviceInfoAsync().GetAwaiter().GetResult();

            return pinpPadConnectedEventArgs.SerialNumber;
        }

        /// <summary>
        /// Gets the value for a configuration variable.
        /// </summary>
        /// <param name="variable">The configuration variable.</param>
        /// <param name="requestGuid">The request unique identifier.</param>
        /// <returns>The configuration value.</returns>
        protected async Task<string> GetConfigurationAsync(string variable, Guid requestGuid)
        {
            OrderedDictionary result = await this.GetConfigurationAsync(new[] { variable }, requestGuid).ConfigureAwait(false);
            // This takes the first entry by position, whatever key the device returned first. The
            // value is null when that field had no '='. If every response field was blank the
            // dictionary is empty, and the indexer throws ArgumentOutOfRangeException.
            return result[0] as string;
        }

        /// <summary>
        /// Gets the values for the specified configuration variables.
        /// </summary>
        /// <param name="variables">The configuration variables; or <c>null</c> for all. Note that if you ask for all the variables, some of the larger ones will not be returned.</param>
        /// <param name="requestGuid">The request unique identifier.</param>
        /// <exception cref="PinPadException">
        /// Response is null
        /// or
        /// Invalid response length
        /// or
        /// Invalid response field count
        /// or
        /// Invalid response type
        /// </exception>
        protected virtual async Task<OrderedDictionary> GetConfigurationAsync(string[] variables, Guid requestGuid)
        {
            // The request is "M40" followed by a field separator and name for each variable, e.g.
            // "M40<FS>ICCERR".
            var commandParameters = new StringBuilder(M40Command);
            foreach (var variable in variables)
            {
                commandParameters.Append(Transport.PinPadTransport.StringFs);
                commandParameters.Append(variable);
            }

            var commandResponse = await this.WriteReadPacketAsync(commandParameters.ToString(), NonUserInputTimeout).ConfigureAwait(false);
            if (commandResponse == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, VerifoneXPI + M40Command + PinPadExceptionResponseNull);
            }

            // This compares the raw byte length with the three-character command name before
            // decoding.
            if (commandResponse.Length < M40Command.Length)
            {
                throw new PinPadException(PinPadErrorCode.Error, VerifoneXPI + M40Command + PinPadExceptionInvalidResponseLength + commandResponse.Length);
            }

            string commandResponseString = commandResponse.ToAsciiString();
            string[] responseFields = commandResponseString.Split(AsciiControlCodes.Fs, StringSplitOptions.None);

            // A reply without a field separator splits into one field and is rejected here.
            if (responseFields.Length < M40MinimumResponseFieldCount)
            {
                throw new PinPadException(PinPadErrorCode.Error, VerifoneXPI + M40Command + PinPadExceptionInvalidResponseField + responseFields.Length);
            }

            if (responseFields[0] != M40Command)
            {
                throw new PinPadException(PinPadErrorCode.Error, VerifoneXPI + M40Command + PinPadExceptionInvalidResponseType + responseFields[0]);
            }

            var configurationItems = new OrderedDictionary(variables.Length);
            // Index 0 is the echoed command, so parsing starts at 1. Blank fields are skipped and
            // not added.
            for (int fieldIndex = 1; fieldIndex < responseFields.Length; fieldIndex++)
            {
                string responseField = responseFields[fieldIndex];
                if (!string.IsNullOrWhiteSpace(responseField))
                {
                    // Splitting has no limit, so for "A=B=C" only "B" is kept as the value.
                    string[] configItem = responseField.Split("=", StringSplitOptions.None);
                    if (configItem.Length < 2)
                    {
                        // A field without '=' is logged with its zero-based position and kept with
                        // a null value.
                        Logging.Log.Warn(VerifoneXPI + M40Command + PinPadExceptionFieldIndex + (fieldIndex - 1) + " field=" + responseFields[fieldIndex], requestGuid);

                        // Add anyhow, in case it's a repeat value (although they never should be with single valued VAR variables...)
                        configurationItems.Add(configItem[0], null);
                    }
                    else
                    {
                        // OrderedDictionary.Add throws ArgumentException if the response repeats a
                        // key.
                        configurationItems.Add(configItem[0], configItem[1]);
                    }
                }
            }

            return configurationItems;
        }

        /// <summary>
        /// Sets a value for a configuration variable.
        /// </summary>
        /// <param name="variable">The configuration variable.</param>
        /// <param name="value">The configuration value.</param>
        protected virtual async Task SetConfigurationAsync(string variable, string value)
        {
            // This wraps a single pair so it goes through the same M41 path and checks as multiple
            // pairs.
            var variables = new OrderedDictionary(1) { { variable, value } };
            await this.SetConfigurationAsync(variables).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets values for the specified configuration variables.
        /// </summary>
        /// <param name="variables">The configuration variables.</param>
        /// <exception cref="PinPadException">
        /// Invalid response type
        /// or
        /// Invalid response
        /// </exception>
        protected virtual async Task SetConfigurationAsync(OrderedDictionary variables)
        {
            // This builds "M41", then a field separator and "key=value" for each pair, in
            // dictionary order. A null value is appended as nothing, giving "key=".
            var commandParameters = new StringBuilder(M41Command);
            foreach (System.Collections.DictionaryEntry variableValue in variables)
            {
                commandParameters.Append(Transport.PinPadTransport.StringFs);
                commandParameters.Append(variableValue.Key);
                commandParameters.Append("=");
                commandParameters.Append(variableValue.Value);
            }

            // The minimum length is the command name, and the minimum is two fields: the echo plus
            // at least one result.
            string[] responseFields = await this.WriteReadPacketFieldsWithChecksAsync(commandParameters.ToString(), NonUserInputTimeout, M41Command.Length, M41MinimumResponseFieldCount).ConfigureAwait(false);
            if (responseFields[0] != M41Command)
            {
                throw new PinPadException(PinPadErrorCode.Error, VerifoneXPI + M41Command + PinPadExceptionInvalidResponseType + responseFields[0]);
            }

            // Each field after the echoed command must be exactly "1". The first other value
            // throws, carrying its zero-based position and the rejected text.
            for (int fieldIndex = 1; fieldIndex < responseFields.Length; fieldIndex++)
            {
                if (responseFields[fieldIndex] != M41Success)
                {
                    throw new PinPadException(PinPadErrorCode.Error, VerifoneXPI + M41Command + PinPadExceptionInvalidResponse + (fieldIndex - 1) + PinPadExceptionFieldIndex + responseFields[fieldIndex]);
                }
            }
        }
    }
}
