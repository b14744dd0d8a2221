/*
 * Runs the full EMV setup of the pin pad and holds helpers shared by the table writers.
 * ConfigEmvAsync shows a wait message, then runs the steps in a fixed order. It clears CA keys
 * (D12), creates the four tables sized from the configuration (D16), and writes the EST records
 * with their AIDs (D15/D13). It then loads CA public keys (D11), writes the MVT records (D14),
 * configures the contactless tables and reader (D17, D19, D22, D18) when a contactless
 * configuration exists, and sets PIN bypass (D01). Each step awaits the one before, and a bad
 * reply throws PinPadException and ends the sequence. Other methods set optional flags and
 * configuration variables through requestHandler, and the WriteRead helpers pass reply length
 * checks to PacketValidator.
 */
namespace TriPos.PinPads.Configuration
{
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Common;
    using TriPos.PinPads.Exceptions;
    using TriPos.PinPads.Transport;
    using TriPos.PinPads.VeriFone.Requests.Xpi;
    using TriPos.PinPads.VeriFone.Responses.Xpi;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;

    public partial class VerifoneXpiPinPadEmvConfig
    {
        /// <summary>
        /// D16 creates the tables before the D15, D13, D14 and contactless commands write records
        /// into them, and the CA keys are cleared before D11 loads new ones.
        /// </summary>
        public virtual async Task ConfigEmvAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid, IPinPadEmvContract contract)
        {
            await this.Display.DisplayTextAsync($"CONFIGURING{PinPadTransport.StringUs}{PinPadTransport.StringUs}PLEASE WAIT...", -1, requestGuid);
            await Task.Delay(this.MsDelayBetweenInitializationCommands);
            await this.ConfigureClearCaPublicKeysAsync(configurationBeginningEventArgs, requestGuid);
            await this.ConfigureCreateEmvTablesAsync(configurationBeginningEventArgs, requestGuid);
            await this.ConfigureUpdateEstTableAsync(configurationBeginningEventArgs, requestGuid);
            await this.ConfigureLoadCaPublicKeysAsync(configurationBeginningEventArgs, requestGuid);
            await this.ConfigureUpdateMvtTableAsync(configurationBeginningEventArgs, requestGuid);
            await this.ConfigureContactlessEmvAsync(configurationBeginningEventArgs, requestGuid);
            await this.ConfigureEmvPinBypassAsync(configurationBeginningEventArgs, requestGuid);
        }

        /// <summary>
        /// Command D12 Clear CA Public Keys
        /// </summary>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException"></exception>
        private async Task ConfigureClearCaPublicKeysAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            Log.Debug($"VerifoneXPI clearing CA public keys", requestGuid);
            await this.ClearCaPublicKeyFilesAsync(requestGuid);
            await Task.Delay(this.MsDelayBetweenInitializationCommands);
        }

        /// <summary>
        /// Command D16 Create EMV Table (Helium ONLY)
        /// </summary>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException"></exception>
        private async Task ConfigureCreateEmvTablesAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            Log.Debug($"VerifoneXPI creating EMV tables", requestGuid);
            // The record counts sent by D16 are derived from the same EmvConfiguration that the
            // later steps iterate.
            await this.CreateEmvTablesAsync(configurationBeginningEventArgs.EmvConfiguration);
        }

        /// <summary>
        /// Command D15 Update EST table
        /// Command D13 Update acceptable AID List
        /// </summary>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException"></exception>
        private async Task ConfigureUpdateEstTableAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            Log.Debug($"VerifoneXPI updating EST table", requestGuid);
            // Each RID's index serves as its EST record number for both D15 and D13, and the same
            // index is used later as its MVT record number.
            for (var ridIndex = 0; ridIndex < configurationBeginningEventArgs.EmvConfiguration.RidConfigurations.Length; ridIndex++)
            {
                // The screen shows the zero-based RID index currently being written.
                await this.Display.DisplayTextAsync($"UPDATING{PinPadTransport.StringUs}EST TABLE {ridIndex}{PinPadTransport.StringUs}{PinPadTransport.StringUs}PLEASE WAIT...", -1, requestGuid);
                await Task.Delay(this.MsDelayBetweenInitializationCommands);
                // D15
                await this.UpdateEstTableAsync(ridIndex, configurationBeginningEventArgs.EmvConfiguration.RidConfigurations[ridIndex].Name, configurationBeginningEventArgs.EmvConfiguration.RidConfigurations[ridIndex].Rid);
                await Task.Delay(this.MsDelayBetweenInitializationCommands);
                // D13
                await this.UpdateAidInEstTable(ridIndex, configurationBeginningEventArgs.EmvConfiguration.RidConfigurations[ridIndex], requestGuid);
                await Task.Delay(this.MsDelayBetweenInitializationCommands);
            }
        }
        /// <summary>
        /// Commmand D11 Load EMV CA Public Keys
        /// </summary>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException"></exception>
        private async Task ConfigureLoadCaPublicKeysAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            // A null key list skips this step entirely, including the message. An empty list shows
            // the message and sends nothing.
            if (configurationBeginningEventArgs.EmvConfiguration.CaPublicKeys == null)
            {
                return;
            }

            Log.Debug($"VerifoneXPI loading CA public keys", requestGuid);
            await this.Display.DisplayTextAsync($"LOADING{PinPadTransport.StringUs}CA PUBLIC KEYS{PinPadTransport.StringUs}{PinPadTransport.StringUs}PLEASE WAIT...", -1, requestGuid);
            foreach (var caPublicKey in configurationBeginningEventArgs.EmvConfiguration.CaPublicKeys)
            {
                // One D11 is sent per key, with a pause after each, and a failed key stops the
                // remaining keys.
                await this.CreateCaPublicKeyFileAsync(caPublicKey);
                await Task.Delay(this.MsDelayBetweenInitializationCommands);
            }
        }
        /// <summary>
        /// Command D16 Update MVT
        /// </summary>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException"></exception>
        private async Task ConfigureUpdateMvtTableAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            // All arguments come straight from the event, and the category codes may be empty,
            // which UpdateMvtTableAsync sends as blank fields.
            await this.UpdateMvtTableAsync(configurationBeginningEventArgs.EmvConfiguration, configurationBeginningEventArgs.CountryCode, configurationBeginningEventArgs.CurrencyCode, configurationBeginningEventArgs.MerchantCategoryCode, configurationBeginningEventArgs.TerminalCategoryCode, requestGuid);
        }

        /// <summary>
        /// Command D19 Update Elec EMV Contactless Table (Helium ONLY)
        /// </summary>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException"></exception>
        private async Task ConfigureContactlessEmvAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            // Without a global contactless configuration no contactless command is sent, including
            // D18. D19 also relies on this object for its capability fallback.
            if (configurationBeginningEventArgs.EmvConfiguration.ContactlessConfiguration == null)
            {
                return;
            }
            // D17
            await this.UpdateEestTableAsync(configurationBeginningEventArgs, requestGuid);
            // D19
            await this.UpdateEmvtTableAsync(configurationBeginningEventArgs.EmvConfiguration, configurationBeginningEventArgs.CountryCode, configurationBeginningEventArgs.CurrencyCode, requestGuid);
            // D22 goes out only when contactless EMV is enabled, while D17, D19 and D18 are sent
            // whenever a contactless configuration exists.
            if (configurationBeginningEventArgs.EmvContactlessEnabled)
            {
                // D22
                await this.UpdateMCCTTableAsync(requestGuid);
            }
            // D18
            await this.ConfigureInitializeContactlessReaderAsync(requestGuid);
        }
        /// <summary>
        /// Sends the string "D011" and requires a reply of at least two characters that starts with
        /// "00". Any other reply throws with the full reply text in the message.
        /// </summary>
        private async Task ConfigureEmvPinBypassAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            Log.Debug($"VerifoneXPI configuring EMV PIN bypass", requestGuid);
            var stringBuilder = new StringBuilder("D01");
            stringBuilder.Append("1");

            var response = await this.WriteReadPacketStringWithChecksAsync(stringBuilder.ToString(), NonUserInputTimeout, 2);
            if (!response.StartsWith("00"))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D01 response code={response}");
            }

            await Task.Delay(this.MsDelayBetweenInitializationCommands);
        }

        /// <summary>
        ///     Deletes the contents of the ca public key. 
        ///     Command D12
        /// </summary>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException">
        /// VerifoneXPI D12 response is null
        /// or
        /// VerifoneXPI D12 response len= + Response length
        /// or
        /// VerifoneXPI D12 response type= + The response type substring
        /// or
        /// VerifoneXPI D12 error response e= + The error response substring
        /// </exception>
        private async Task ClearCaPublicKeyFilesAsync(Guid requestGuid)
        {
            // D12 has no length slot: the request is the command followed directly by the key
            // index.
            var stringBuilder = new StringBuilder(D12Command);
            // delete key idx 00
            stringBuilder.Append("00");

            var responseBytes = await this.Transport.WriteReadPacketAsync(stringBuilder.ToString(), NonUserInputTimeout);
            if (responseBytes == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D12 response is null");
            }

            // Five bytes cover the echoed "D12" plus the two-character status read below.
            if (responseBytes.Length < D12MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D12 response len=" + responseBytes.Length);
            }

            var response = responseBytes.ToAsciiString();

            if (!response.StartsWith(D12Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D12 response type=" + response.Substring(0, D12Command.Length));
            }

            var error = response.Substring(D12Command.Length, D12Success.Length);
            // Status "05" logs and returns quietly, "00" falls through to a normal return, and any
            // other status throws.
            if (error.Equals(D12ErrorReadingFile))
            {
                // This is not an error, if the file does not exist, or we fail to delete it.
                // The important thing is the file does not exist either way.
                Log.Debug($"VerifoneXPI D12 error response e={error}", requestGuid);
                return;
            }
            else if (!error.Equals(D12Success))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D12 error response e=" + error);
            }
        }


        /// <summary>
        /// Command D16 Create EMV Table (Helium ONLY)
        /// </summary>
        /// <param name="emvConfiguration">The emv configuration.</param>
        /// <returns>
        /// Response type
        /// </returns>
        private async Task CreateEmvTablesAsync(EmvConfiguration emvConfiguration)
        {
            // Enum.GetValues returns members sorted by value, so the tables are created in the
            // order Est, Mvt, Eest, Emvt.
            foreach (EmvTableType emvTableType in Enum.GetValues(typeof(EmvTableType)))
            {
                var stringBuilder = new StringBuilder(D16Command);

                // Every table except EEST is sized by the number of RIDs, including RIDs without a
                // contactless configuration.
                var numRecords = emvConfiguration.RidConfigurations.Length;
                switch (emvTableType)
                {
                    case EmvTableType.Est:
                        stringBuilder.Append(D16EstTable);
                        break;
                    case EmvTableType.Mvt:
                        stringBuilder.Append(D16MvtTable);
                        break;
                    case EmvTableType.Eest:
                        stringBuilder.Append(D16EestTable);
                        // EEST is sized by the total AID count across all RIDs. Two RIDs with 3
                        // and 4 AIDs give 7 EEST records, while EST, MVT and EMVT get 2 each.
                        numRecords = emvConfiguration.RidConfigurations.Sum(emvRidConfiguration => emvRidConfiguration.AidConfigurations.Length);
                        break;
                    case EmvTableType.Emvt:
                        stringBuilder.Append(D16EmvtTable);
                        break;
                }

                // The count is three-digit text, so an EST table for 2 RIDs is requested as
                // "D1601002".
                stringBuilder.AppendFormat("{0:D3}", numRecords);

                //D16
                var response = await this.WriteReadPacketStringWithChecksAsync(stringBuilder.ToString(), NonUserInputTimeout, D16MinimumResponseLength);

                // D16MinimumResponseLength is passed to the validator as the minimum reply length,
                // and the status is read from the two characters after the echoed command.
                if (!response.StartsWith(D16Command))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D16 response type=" + response.Substring(0, D16Command.Length));
                }

                var error = response.Substring(D16Command.Length, D16Success.Length);
                if (!error.Equals(D16Success))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D16 error response e=" + error);
                }
                await Task.Delay(this.MsDelayBetweenInitializationCommands);
            }
        }

        /// <summary>
        /// Create CA public key file
        /// Command D11
        /// </summary>
        /// <param name="caPublicKey">The ca public key.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException">
        /// VerifoneXPI D11 response is null
        /// or
        /// VerifoneXPI D11 response len= + Response length
        /// or
        /// VerifoneXPI D11 response type= + The response type substring
        /// or
        /// VerifoneXPI D11 error response e= + The error response substring
        /// </exception>
        private async Task CreateCaPublicKeyFileAsync(CaPublicKey caPublicKey)
        {
            byte[] request;
            using (var stream = new MemoryStream())
            {
                var buffer = Encoding.ASCII.GetBytes(D11Command);
                stream.Write(buffer, 0, buffer.Length);
                stream.Position += DxxLengthCount;
                // Variable-length fields are each preceded by their length as three-digit text.
                // First comes the RID length, then "002" for the two hex digits of the key index,
                // so index 9 becomes "09".
                buffer = Encoding.ASCII.GetBytes(caPublicKey.Rid.Length.ToString("D3"));
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(caPublicKey.Rid);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(2.ToString("D3"));
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(caPublicKey.Index.ToString("X2"));
                stream.Write(buffer, 0, buffer.Length);
                // The modulus is held as hex text, so its byte count is half the text length. 256
                // hex characters give "128" followed by 128 raw bytes.
                buffer = Encoding.ASCII.GetBytes((caPublicKey.Modulus.Length / 2).ToString("D3"));
                stream.Write(buffer, 0, buffer.Length);
                buffer = caPublicKey.Modulus.HexToByteArray();
                stream.Write(buffer, 0, buffer.Length);
                // The exponent is already bytes, so its length prefix is its array length.
                buffer = Encoding.ASCII.GetBytes(caPublicKey.ExponentBytes.Length.ToString("D3"));
                stream.Write(buffer, 0, buffer.Length);
                buffer = caPublicKey.ExponentBytes;
                stream.Write(buffer, 0, buffer.Length);
                // The hash is converted from hex and written without a length prefix, followed by
                // PinPadTransport.StringFs and the expiry as ddMMyy text.
                buffer = caPublicKey.Sha1Hash.HexToByteArray();
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(PinPadTransport.StringFs);
                stream.Write(buffer, 0, buffer.Length);
                buffer = Encoding.ASCII.GetBytes(caPublicKey.ExpirationDate.ToString("ddMMyy"));
                stream.Write(buffer, 0, buffer.Length);
                // CxxLengthCount is also 2, so the slot and the subtraction match the two bytes
                // skipped after the command.
                var lenght = (ushort) (stream.Position - (D11Command.Length + CxxLengthCount));
                buffer = lenght.GetBytes(true);
                stream.Position = D11Command.Length;
                stream.Write(buffer, 0, buffer.Length);
                request = stream.ToArray();
            }

            var responseBytes = await this.Transport.WriteReadPacketAsync(request, NonUserInputTimeout);
            if (responseBytes == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D11 response is null");
            }

            if (responseBytes.Length < D11MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D11 response len=" + responseBytes.Length);
            }

            var response = responseBytes.ToAsciiString();

            if (!response.StartsWith(D11Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D11 response type=" + response.Substring(0, D11Command.Length));
            }

            var error = response.Substring(D11Command.Length, D11Success.Length);
            if (!error.Equals(D11Success))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D11 error response e=" + error);
            }
        }

        /// <summary>
        /// Command D18 Initialize Contacless reader (Helium ONLY)
        /// </summary>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException"></exception>
        private async Task ConfigureInitializeContactlessReaderAsync(Guid requestGuid)
        {
            Log.Debug($"VerifoneXPI initializing contactless reader", requestGuid);
            // Uses the longer UserInputTimeout and requires at least four characters in the reply.
            var response = await this.WriteReadPacketStringWithChecksAsync("D18", UserInputTimeout, 4);


            if (!response.StartsWith("D18"))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D18 invalid response r=" + response.Substring(0, 2));
            }

            // The status must directly follow the echoed "D18" and begin with "00".
            if (!response.Substring("D18".Length).StartsWith("00"))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D18 error response r=" + response.Substring(2, 2));
            }

            await Task.Delay(this.MsDelayBetweenInitializationCommands);
        }




        /// <summary>
        /// Configures the EMV optional flags.
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The configuration beginning event arguments.</param>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        public async Task<bool> ConfigureEmvOptionalFlagsAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            Log.Debug($"VerifoneXPI configuring EMV optional flags", requestGuid);

            // Display may be null here, in which case no message is shown.
            if (this.Display != null)
            {
                await this.Display.DisplayTextAsync($"CONFIGURING{PinPadTransport.StringUs}OPTIONAL FLAGS{PinPadTransport.StringUs}{PinPadTransport.StringUs}PLEASE WAIT...", -1, requestGuid);
            }

            var request = this.GetConfigureEMVRequest(configurationBeginningEventArgs);
            // Sent through requestHandler, not Transport, and the typed response carries the
            // success flag and the error message.
            var optionalResponse = await this.requestHandler.SendRequestAsync<OptionalFlagsResponse>(request, UserInputTimeout);

            if (!optionalResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, optionalResponse.ErrorMessage);
            }

            // The one-second pause is skipped when the event is marked as a unit test.
            if (!configurationBeginningEventArgs.UnitTest)
            {
                await Task.Delay(1000);
            }

            // Only true is ever returned, and failure is signalled by the exception.
            return true;
        }

        /// <summary>
        /// Virtual so a subclass can build a different optional-flags request from the same event.
        /// </summary>
        protected virtual IRequestHasResponse<OptionalFlagsResponse> GetConfigureEMVRequest(ConfigurationEvent configurationBeginningEventArgs)
        {
            // Visa debit needs a non-null EmvConfiguration with CanadaVisaDebitAllowed set.
            // Contactless starts as MsdOnly when ContactlessMsd is on and a contactless
            // configuration exists, and as Disable otherwise.
            var request = new OptionalFlagsRequest
            {
                IsVisaDebitEnabled = configurationBeginningEventArgs.EmvConfiguration != null && configurationBeginningEventArgs.EmvConfiguration.CanadaVisaDebitAllowed,
                ContactlessMode = configurationBeginningEventArgs.ContactlessMsd && configurationBeginningEventArgs.EmvConfiguration?.ContactlessConfiguration != null
                    ? OptionalFlagsRequest.CtlsMode.MsdOnly
                    : OptionalFlagsRequest.CtlsMode.Disable
            };

            // Contactless EMV overrides the MSD choice when both EMV and contactless EMV are
            // enabled, even if no contactless configuration exists.
            if (configurationBeginningEventArgs.EmvContactlessEnabled && configurationBeginningEventArgs.EmvEnabled)
            {
                request.ContactlessMode = OptionalFlagsRequest.CtlsMode.Emv;
            }

            // A preferred AID takes precedence. Otherwise a non-null IsDisplayCustomAidScreen
            // selects ConfigureUsingCommand, and with neither set the request keeps its default
            // flags.
            if (configurationBeginningEventArgs.PreferredAid != Host.None)
            {
                request.USDDebitEmvAidFlags = OptionalFlagsRequest.MxUSDDebitEMVAidFlags.IncludePreferredAIDs;
            }
            else if (configurationBeginningEventArgs.IsDisplayCustomAidScreen != null)
            {
                request.USDDebitEmvAidFlags = OptionalFlagsRequest.MxUSDDebitEMVAidFlags.ConfigureUsingCommand;
            }
            return request;
        }
        protected async Task ConfigureRemoveCardTimeoutAsync(int timeoutMilliSecond, Guid requestGuid)
        {
            // Integer division truncates, so 2500 ms becomes 2 seconds and anything under 1000
            // becomes 0.
            int timeoutSeconds = timeoutMilliSecond / 1000;

            Log.Debug($"Setting the {FormAgentXpiRemoveCardTimer} timeout.", requestGuid);

            // The seconds are sent as decimal text to the i02timer variable.
            await this.SetConfigurationAsync(FormAgentXpiRemoveCardTimer, timeoutSeconds.ToString());
        }


        public async Task SetCardBrandKernelVersionAsync(Guid requestGuid)
        {
            Log.Debug("Setting value of kernel_versions_c31 to get Card Brand Kernel Version during transactions.", requestGuid);
            // The value is the text "1", sent through the same single-variable request as the
            // timer.
            await this.SetConfigurationAsync("kernel_versions_c31", "1");
        }

        /// <summary>
        /// Sets the PinPad configuration.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException"></exception>
        protected async Task SetConfigurationAsync(string variable, string value)
        {
            // A one-entry ordered dictionary carries the single variable name and value.
            var variables = new OrderedDictionary(1)
            {
                {variable, value}
            };

            var setConfigurationVariableRequest = new SetConfigurationVariableRequest { Variables = variables };
            // No timeout is passed here, unlike the optional-flags request, and an unsuccessful
            // response throws with its error message.
            var setConfigurationVariableResponse = await this.requestHandler.SendRequestAsync<SetConfigurationVariableResponse>(setConfigurationVariableRequest);
            if (!setConfigurationVariableResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, setConfigurationVariableResponse.ErrorMessage);
            }
        }

        /// <summary>
        /// Adds 3 RFUs to the request stream
        /// </summary>
        /// <param name="reqStream">The request stream.</param>
        protected virtual void GetStringRFUs(MemoryStream reqStream)
        {
            // Writes three blank 25-byte fields, each followed by one skipped byte. Each gap
            // becomes a zero byte once the caller writes past it, and the method leaves the
            // position one past the last field.
            var buffer = string.Empty.ToPaddedByteArray(25);
            reqStream.Write(buffer, 0, buffer.Length);
            ++reqStream.Position;
            buffer = string.Empty.ToPaddedByteArray(25);
            reqStream.Write(buffer, 0, buffer.Length);
            ++reqStream.Position;
            buffer = string.Empty.ToPaddedByteArray(25);
            reqStream.Write(buffer, 0, buffer.Length);
            ++reqStream.Position;
        }

        /// <summary>
        /// Gets the allow partial name bytes.
        /// </summary>
        /// <param name="emvRidConfiguration">The emv rid configuration.</param>
        /// <param name="emvAidConfiguration">The emv aid configuration.</param>
        /// <returns></returns>
        protected virtual byte[] GetAllowPartialNameBytes(EmvRidConfiguration emvRidConfiguration, EmvAidConfiguration emvAidConfiguration)
        {
            // Returns 2 when the RID has ApplicationSelectionIndicator set and the AID has a
            // non-empty PIX, and 1 otherwise. Blank D13 slots therefore always get 1. The int is
            // encoded by GetBytes.
            var bytes = ((emvRidConfiguration.ApplicationSelectionIndicator && !string.IsNullOrEmpty(emvAidConfiguration.Pix)) ? 2 : 1).GetBytes();
            return bytes;
        }

        /// <summary>
        /// Writes the read EMV packet.
        /// </summary>
        /// <param name="packet">The packet.</param>
        /// <param name="minLength"></param>
        /// <param name="readTimeout"></param>
        /// <returns></returns>
        protected async Task<string> WriteReadPacketStringWithChecksAsync(string packet, int readTimeout, int minLength)
        {
            // The D16, D18 and D01 callers parse this ASCII string form of the reply.
            var response = await this.WriteReadPacketWithChecksAsync(packet, readTimeout, minLength);
            return response.ToAsciiString();
        }

        /// <summary>
        /// Writes the read EMV packet.
        /// </summary>
        /// <param name="packet">The packet.</param>
        /// <param name="minLength"></param>
        /// <param name="readTimeout"></param>
        /// <returns></returns>
        protected async Task<byte[]> WriteReadPacketWithChecksAsync(string packet, int readTimeout, int? minLength = null)
        {
            // Send Command
            var response = await this.Transport.WriteReadPacketAsync(packet, readTimeout);

            // Check the response length
            var packetCopy = packet;
            // The length check is delegated to PacketValidator, which receives the reply, the
            // packet sent and the optional minimum. The reply is returned as received.
            this.PacketValidator.ValidateResponseLength(response, packetCopy, minLength);

            return response;
        }

        /// <summary>
        /// Declaration order sets the D16 creation order, and each member is mapped to a table code
        /// in CreateEmvTablesAsync. A member without a case there would send no table code.
        /// </summary>
        private enum EmvTableType
        {
            Est,
            Mvt,
            Eest,
            Emvt,
        }
    }
}
