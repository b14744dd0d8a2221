/*
 * Drives an Ingenico UPP terminal as a specialisation of the RBA pin pad. The constructor swaps in
 * UPP reset, form entry, EMV configuration, file download, idle, display and choice helpers, and
 * the overrides replace the card-reading, configuration, fleet prompting and card-removal steps
 * that the inherited flow calls. Most methods exchange text packets over the shared transport and
 * parse them by message prefix, by field separator and by colon-split tag values. ConfigureAsync
 * and GetCardDataEncryption fill configuration state (IsConfigured, IdleScreen, configIdleImage,
 * cardDataEncryption), which reset and card-data parsing read later. Two flags link separate
 * calls: isResponseTimeout is raised when a response read fails and is consumed by
 * WaitToRemoveCardAsync, and ContactlessTransaction is set after a contactless read and cleared by
 * the cloud reset path.
 */
namespace TriPos.PinPads.Ingenico.UPPDevice
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Common;
    using TriPos.PinPads.Configuration;
    using TriPos.PinPads.Exceptions;
    using TriPos.PinPads.Extensions;
    using TriPos.PinPads.Ingenico.Messages;
    using TriPos.PinPads.Ingenico.Utilities;
    using TriPos.PinPads.Resources;
    using TriPos.PinPads.Transport;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Models;
    using TriPos.Shared.Resources;
    using TriPos.Shared.Utilities;

    #endregion

    /// <summary>
    /// Implements the IPinPad interface for an Ingenico UPP Device.
    /// </summary>
    public class IngenicoUppPinPad : IngenicoRbaPinPad
    {
        /// <summary>
        /// Prefix of card status packets; Handle09CardStatusResponse and GetCardDataResponse
        /// recognise these packets with StartsWith.
        /// </summary>
        private const string CardStatusMessage = "09.";
        /// <summary>
        /// The status is the single character at index 9 of the packet text, so a matching packet
        /// must be at least ten characters long or Substring throws.
        /// </summary>
        private const int CardStatusMessageStartIndex = 9;
        private const int CardStatusMessageLength = 1;

        /// <summary>
        /// Pin pad variable identifiers written by SetLanguage. Every write path gives both the
        /// same language index, so the default and current language match after each call.
        /// </summary>
        private const string DefaultLanguageVariable = "409";
        private const string CurrentLanguageVariable = "410";

        /// <summary>
        /// Card data encryption setting cached by GetCardDataEncryption. The encrypted ICC helpers
        /// map the TDES DUKPT value to TdesDukpt and any other value, null included, to SredKey.
        /// </summary>
        private string cardDataEncryption;
        /// <summary>
        /// Idle image exactly as last received in configuration. It is kept apart from
        /// IdleScreen.Image because the reconfigure branch of ConfigureAsync replaces
        /// IdleScreen.Image with what LoadIdleImage returns, so change detection compares against
        /// this copy instead.
        /// </summary>
        private string configIdleImage;
        /// <summary>
        /// UPP idle helper. ResetAsync uses it when the form version is 20 or higher, and
        /// ConfigureAsync uses it whenever the idle prompt or image changes.
        /// </summary>
        protected IngenicoUppPinPadIdle ingenicoUppPinPadIdle;

        /// <summary>
        /// Loads the configured idle image through the file downloader before the UPP idle screen
        /// is shown.
        /// </summary>
        protected IngenicoUppPinPadAutomaticFileUpdate ingenicoUppPinPadAutomaticFile;

        /// <summary>
        /// UPP form entry shared by the UPP idle, display and choice-input helpers. It is a
        /// separate instance from the inherited ingenicoFormEntry, which the file downloader and
        /// the message forms in this class use.
        /// </summary>
        private IngenicoUppFormEntry ingenicoUppFormEntry;

        /// <summary>
        /// Display helper that DisplayAsync uses for form version 20 and above; it shares the UPP
        /// form entry.
        /// </summary>
        private IngenicoUppPinPadDisplay ingenicoUppPinPadDisplay;

        /// <inheritdoc cref="DeviceClassBase.Type"/>
        public override PinPadType Type => PinPadType.IngenicoUpp;

        /// <summary>
        /// Replaces the inherited helpers with UPP versions. The order of construction matters: the
        /// file downloader takes the form entry created just before it, and the automatic file
        /// updater takes that downloader.
        /// </summary>
        public IngenicoUppPinPad(IPinPadTransport transport, string applicationVersion = null)
            : base(transport)
        {
            // The reset helper shares the inherited reboot helper with the file downloader.
            this.pinPadReset = new IngenicoUppPinPadReset(transport, this.ingenicoPinPadReboot);
            this.ingenicoFormEntry = new IngenicoUppFormEntry(transport);
            this.ingenicoUppFormEntry = new IngenicoUppFormEntry(transport);
            this.emvConfiguration = new IngenicoUppPinPadEmvConfig(transport);
            this.fileDownloader = new IngenicoUppPinPadFileDownloader(transport, this.pinPadConfiguration, this.ingenicoPinPadReboot, this.ingenicoFormEntry);
            // Receives IdleScreen as it is at construction time, but every GoIdleAsync call in
            // this class passes the current IdleScreen as well.
            this.ingenicoUppPinPadIdle = new IngenicoUppPinPadIdle(this.ingenicoUppFormEntry, this.IdleScreen);
            this.ingenicoUppPinPadDisplay = new IngenicoUppPinPadDisplay(this.ingenicoUppFormEntry);
            this.ingenicoUppPinPadAutomaticFile = new IngenicoUppPinPadAutomaticFileUpdate(this.fileDownloader, this.pinPadConfiguration);
            this.ingenicoPinPadChoiceInput = new IngenicoUppPinPadChoiceInput(this.ingenicoUppFormEntry, this.ingenicoUppPinPadDisplay);
        }

        #region abstract

        /// <summary>
        /// Stores the suspend-step list on the shared property as well as returning it, so the
        /// property and the return value agree.
        /// </summary>
        protected override string EmvTransactionInitiationMessageSuspendSteps()
        {
            return this.EmvTransactionInitiationMessageSuspendStepList = "VRU";
        }

        /// <summary>
        /// Extracts the one-character card status from a 09 status packet, or returns an empty
        /// string when the packet is some other message.
        /// </summary>
        protected override string Handle09CardStatusResponse(byte[] response)
        {
            // A null packet is an error rather than an empty status.
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoUpp card status response is null");
            }
            var responseString = response.ToAsciiString();

            // Any other message type gives an empty string, so callers can tell that no status was
            // present.
            if (responseString.StartsWith(IngenicoUppPinPad.CardStatusMessage))
            {
                return responseString.Substring(CardStatusMessageStartIndex, CardStatusMessageLength);
            }

            return string.Empty;
        }

        /// <inheritdoc cref="DeviceBase.ResetAsync"/>
        public override async Task ResetAsync()
        {
            // When the caller does not wait for card removal and a card is still inserted, the
            // whole reset is skipped, including the idle screen and offline steps below.
            if (!WaitForCardToBeRemoved && await IsCardInsertedAsync().ConfigureAwait(false))
            {
                return;
            }

            // Precedence is IsConfigured OR (cloud AND idle message set). A configured pad always
            // resets here; an unconfigured one resets only in the cloud and only with an idle
            // prompt.
            if (IsConfigured || EnvironmentUtility.IsCloud() && !string.IsNullOrEmpty(this.IdleScreen?.Message))
            {
                await this.pinPadReset.ResetAsync(this.RequestGuid).ConfigureAwait(false);

                // No need to put idle image and if fails here, it will be put again on transaction anyway
                var formVersion = await this.pinPadConfiguration.GetConfigurationAsync(FormVersion).ConfigureAwait(false);
                // FormVersion selects the idle helper: 20 or above uses the UPP form helper, and a
                // lower or missing version uses the inherited RBA helper. For example, "21" in the
                // cloud first sends the contactless offline command and then shows the UPP idle,
                // while "19" uses the RBA idle. A non-numeric value makes Convert.ToInt32 throw
                // FormatException.
                if (EnvironmentUtility.IsCloud() && formVersion != null && !string.IsNullOrEmpty(formVersion) && Convert.ToInt32(formVersion) >= 20)
                {
                    // Ends a pending contactless session before the idle screen is shown; it does
                    // nothing unless ContactlessTransaction is set.
                    await ContactlessOffline();
                    await this.ingenicoUppPinPadIdle.GoIdleAsync(this.RequestGuid, this.IdleScreen).ConfigureAwait(false);
                }
                else if (formVersion != null && !string.IsNullOrEmpty(formVersion) && Convert.ToInt32(formVersion) >= 20)
                {
                    await this.ingenicoUppPinPadIdle.GoIdleAsync(this.RequestGuid, this.IdleScreen).ConfigureAwait(false);   // From contactless test tool, somehow there's a date which crashes this if RBA configuration is being used and idle screen is being used
                }
                else
                {
                    await this.ingenicoPinPadIdle.GoIdleAsync(this.RequestGuid, this.IdleScreen).ConfigureAwait(false);   // From contactless test tool, somehow there's a date which crashes this if RBA configuration is being used and idle screen is being used
                }             
            }

            // A pad that was never configured and has no idle screen gets an empty idle screen and
            // is taken offline. ConfigureAsync creates IdleScreen and sets IsConfigured before
            // calling ResetAsync, so this branch is not reached from there.
            if (this.IsConfigured == false && this.IdleScreen == null)
            {
                var ingenicoContract = new IngenicoPinPadEmvContract
                {
                    PinPadConfiguration = this.pinPadConfiguration
                };
                await this.emvConfiguration.SetIdleScreenEmpty(ingenicoContract).ConfigureAwait(false);
                await this.OfflineAsync();
            }
        }

        /// <inheritdoc cref="DeviceBase.SetLanguage"/>
        public override async Task SetLanguage(LanguageCode language)
        {
            // Index written to both language variables; it comes from the shared culture utility.
            var languageCodeIndex = CultureInfoUtility.GetLanguageCodeIndex(language);

            // English is written only when IsMultiLanguageSupported is true. Any other language is
            // written without that check.
            if (language == LanguageCode.English)
            {
                // All pin pads support English, but not all support the Canadian French and US Spanish languages.
                // Don't fail if the pin pad does not support a language, just ignore it
                if (this.IsMultiLanguageSupported == true)
                {
                    await pinPadConfiguration.SetVariable(IngenicoUppPinPad.DefaultLanguageVariable, languageCodeIndex).ConfigureAwait(false);
                    await pinPadConfiguration.SetVariable(IngenicoUppPinPad.CurrentLanguageVariable, languageCodeIndex).ConfigureAwait(false);
                }
            }
            else
            {
                await pinPadConfiguration.SetVariable(IngenicoUppPinPad.DefaultLanguageVariable, languageCodeIndex).ConfigureAwait(false);
                await pinPadConfiguration.SetVariable(IngenicoUppPinPad.CurrentLanguageVariable, languageCodeIndex).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads the next packet. Any failure, not only a timeout, resets the pad and is rethrown
        /// as a timeout.
        /// </summary>
        protected override async Task<byte[]> GetResponsePacket(int timeout)
        {
            try
            {
                return await ReadPacketAsync(timeout).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Raised here so that the next WaitToRemoveCardAsync sends the cancel packet
                // instead of showing the remove-card prompt.
                this.isResponseTimeout = true;
                await this.pinPadReset.ResetAsync(this.RequestGuid).ConfigureAwait(false);
                throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout);
            }
        }
        #endregion
        #region Configurable methods
        /// <summary>
        /// Parses the version string with the UPP-specific parser; ConfigureAsync and
        /// GetIccCardData read MajorVersion from the result.
        /// </summary>
        public override ApplicationVersion GetApplicationVersion(string ApplicationVersion)
        {
            return new IngenicoUppApplicationVersion(ApplicationVersion);
        }

        /// <summary>
        /// Lets shared code take UPP branches; ContactlessEmvResponse also passes this value to
        /// HandleEmvResponseWithTags.
        /// </summary>
        public override bool IsUppDevice()
        {
            return true;
        }

        protected override void CheckAllowedMethods(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            // Remove manual entry method for UPP because it cannot prompt the cardholder if the card type is credit/debit
            getCardEntryBeginningEventArgs.AllowedEntryMethods &= ~CardDataEntryMethods.Keyed;
            // After the keyed bit is removed, at least one of swipe, contact chip, contactless
            // chip or contactless MSD must remain. Example: Keyed alone becomes None and throws,
            // while Keyed plus Swiped becomes Swiped and passes. The error message shows the mask
            // after Keyed was removed.
            if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & (CardDataEntryMethods.Swiped | CardDataEntryMethods.ContactIcc | CardDataEntryMethods.ContactlessIcc | CardDataEntryMethods.ContactlessMsd)) == CardDataEntryMethods.None)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP does not support " + getCardEntryBeginningEventArgs.AllowedEntryMethods.ToString());
            }
        }

        /// <summary>
        /// Drains one packet with a 500 ms limit. A timeout or any other read failure is swallowed,
        /// so callers carry on whether or not a status packet was waiting.
        /// </summary>
        protected override async Task Catch09CardStatusResponse()
        {
            try
            {
                // UPP doesn't send 0927 message
                await this.Transport.ReadPacketAsync(500).ConfigureAwait(false);
            }
            catch
            {
                // Since this is a read, ignore exceptions
            }
        }
        /// <summary>
        /// Ignores the model and enables text display on every UPP pad; DisplayAsync checks this
        /// for form version 20 and above.
        /// </summary>
        public override void SetDisplayTextCapability(string model)
        {
            this.SetCanDoDisplayText(true);
        }

        /// <summary>
        /// Exact, case-sensitive match: only "M5000" reports printing, and "m5000" or any other
        /// model returns false.
        /// </summary>
        public override bool IsDevicePrintCapable(string model)
        {
            if (model == "M5000")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Form version 20 or above goes through the UPP display helper and throws
        /// NotImplementedException when text display is off. Older versions use the RBA display
        /// helper. In both paths, null or empty text is sent as a single space.
        /// </summary>
        public override async Task DisplayAsync(DisplayRequestDto request)
        {
            var formVersion = await this.pinPadConfiguration.GetConfigurationAsync(FormVersion).ConfigureAwait(false);
            if (formVersion != null && !string.IsNullOrEmpty(formVersion) && Convert.ToInt32(formVersion) >= 20)
            {
                if (!this.CanDoDisplayText)
                {
                    throw new NotImplementedException();
                }
                await this.ingenicoUppPinPadDisplay.DisplayTextAsync((string.IsNullOrEmpty(request.Text)) ? " " : request.Text, this.RequestGuid).ConfigureAwait(false);
            }
            else
            {
                await this.ingenicoPinPadDisplay.DisplayTextAsync((string.IsNullOrEmpty(request.Text)) ? " " : request.Text, this.RequestGuid).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Prompts in list order using one InputRequestDto, whose PromptType each helper
        /// overwrites, and collects the answers on one FleetDto preset to service type O. A
        /// repeated entry prompts again and overwrites the earlier answer, while None and
        /// unrecognised values are skipped. A required prompt left empty throws Aborted, which ends
        /// the loop, so later prompts are not shown and no partial FleetDto is returned.
        /// </summary>
        public override async Task<FleetDto> GetFleetPromptsAsync(System.Collections.Generic.List<SupportedFleetPrompts> fleetPromptList)
        {
            var request = new InputRequestDto();
            var output = new FleetDto { FleetServiceType = "O" };

            foreach (SupportedFleetPrompts fleetPrompt in fleetPromptList)
            {
                switch (fleetPrompt)
                {
                    case SupportedFleetPrompts.Odometer:
                        await this.GetOdometerAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.VehicleID:
                        await this.GetVehicleIDAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.DriverID:
                        await this.GetDriverIDAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.IDNumber:
                        await this.GetIDNumberAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.PONumber:
                        await this.GetPONumberAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.JobNumber:
                        await this.GetJobNumberAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.DriverLicenceNumber:
                        await this.GetDriverLicenceNumberAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.VoyagerID:
                        await this.GetVoyagerIDAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.UserID:
                        await this.GetUserIDAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.Data:
                        await this.GetDataAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.DepartmentNumber:
                        await this.GetDepartmentNumberAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.VehicleNumber:
                        await this.GetVehicleNumberAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.EmployeeNumber:
                        await this.GetEmployeeNumberAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.AdditionalPromptedData1:
                        await this.GetAdditionalPromptedData1Async(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.AdditionalPromptedData2:
                        await this.GetAdditionalPromptedData2Async(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.TrailerNumber:
                        await this.GetTrailerNumberAsync(request, output).ConfigureAwait(false);
                        break;
                    case SupportedFleetPrompts.None:
                    default:
                        break;
                }
            }
            return output;
        }

        /// <summary>
        /// Optional prompt: whatever GetInputAsync returns, empty included, is stored without a
        /// check. The other helpers without a required check follow the same pattern.
        /// </summary>
        private async Task GetTrailerNumberAsync(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.TrailerNumber;

            Log.Debug("PIN pad prompting for TrailerNumber", this.RequestGuid);
            output.FleetTrailerNumber = await GetInputAsync(request).ConfigureAwait(false);
        }

        private async Task GetAdditionalPromptedData2Async(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.AdditionalPromptedData2;

            Log.Debug("PIN pad prompting for AdditionalPromptedData2", this.RequestGuid);
            output.FleetAdditionalPromptedData2 = await GetInputAsync(request).ConfigureAwait(false);
        }

        private async Task GetAdditionalPromptedData1Async(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.AdditionalPromptedData1;

            Log.Debug("PIN pad prompting for AdditionalPromptedData1", this.RequestGuid);
            output.FleetAdditionalPromptedData1 = await GetInputAsync(request).ConfigureAwait(false);
        }

        private async Task GetEmployeeNumberAsync(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.EmployeeNumber;

            Log.Debug("PIN pad prompting for EmployeeNumber", this.RequestGuid);
            output.FleetEmployeeNumber = await GetInputAsync(request).ConfigureAwait(false);
        }

        private async Task GetVehicleNumberAsync(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.VehicleNumber;

            Log.Debug("PIN pad prompting for VehicleNumber", this.RequestGuid);
            output.FleetVehicleNumber = await GetInputAsync(request).ConfigureAwait(false);
        }

        private async Task GetDepartmentNumberAsync(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.DepartmentNumber;

            Log.Debug("PIN pad prompting for DepartmentNumber", this.RequestGuid);
            output.FleetDepartmentNumber = await GetInputAsync(request).ConfigureAwait(false);
        }

        private async Task GetDataAsync(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.Data;

            Log.Debug("PIN pad prompting for Data", this.RequestGuid);
            output.FleetData = await GetInputAsync(request).ConfigureAwait(false);
        }

        private async Task GetUserIDAsync(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.UserID;

            Log.Debug("PIN pad prompting for UserID", this.RequestGuid);
            output.FleetUserID = await GetInputAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Required prompt, checked after the answer has been stored on output.
        /// </summary>
        private async Task GetVoyagerIDAsync(InputRequestDto request, FleetDto output)
        {
            // VoyagerID is required if prompted for, VoyagerID's prompt on pin pads don't have skip capability for merchant/cardholder
            request.PromptType = InputPromptType.VoyagerID;

            Log.Debug("PIN pad prompting for VoyagerID", this.RequestGuid);
            output.FleetUserID = await GetInputAsync(request).ConfigureAwait(false);

            // Null and empty answers both abort the whole fleet flow.
            if (string.IsNullOrEmpty(output.FleetUserID))
            {
                throw new PinPadException(TransactionFlowStatus.Aborted, "VoyagerID is required.");
            }
        }

        private async Task GetDriverLicenceNumberAsync(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.DriverLicenseNumber;

            Log.Debug("PIN pad prompting for DriverLicenceNumber", this.RequestGuid);
            output.FleetDriverLicenseNumber = await GetInputAsync(request).ConfigureAwait(false);
        }

        private async Task GetJobNumberAsync(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.JobNumber;

            Log.Debug("PIN pad prompting for JobNumber", this.RequestGuid);
            output.FleetJobNumber = await GetInputAsync(request).ConfigureAwait(false);
        }

        private async Task GetPONumberAsync(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.PONumber;

            Log.Debug("PIN pad prompting for P.O. Number", this.RequestGuid);
            output.FleetJobNumber = await GetInputAsync(request).ConfigureAwait(false);
        }

        private async Task GetIDNumberAsync(InputRequestDto request, FleetDto output)
        {
            request.PromptType = InputPromptType.IDNumber;

            Log.Debug("PIN pad prompting for IDNumber", this.RequestGuid);
            output.FleetDriverNumber = await GetInputAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Optional prompt; an empty answer is stored and the flow continues.
        /// </summary>
        private async Task GetDriverIDAsync(InputRequestDto request, FleetDto output)
        {
            // DriverID is optional if prompted for, DriverID's prompt on pin pads have skip capability for merchant/cardholder
            request.PromptType = InputPromptType.DriverID;

            Log.Debug("PIN pad prompting for DriverID", this.RequestGuid);
            output.FleetDriverNumber = await GetInputAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Required prompt; an empty answer aborts after being stored.
        /// </summary>
        private async Task GetVehicleIDAsync(InputRequestDto request, FleetDto output)
        {
            // VehicleID is required if prompted for, VehicleID's prompt on pin pads don't have skip capability for merchant/cardholder
            request.PromptType = InputPromptType.VehicleID;

            Log.Debug("PIN pad prompting for VehicleID", this.RequestGuid);
            output.FleetVehicleID = await GetInputAsync(request).ConfigureAwait(false);

            if (string.IsNullOrEmpty(output.FleetVehicleID))
            {
                throw new PinPadException(TransactionFlowStatus.Aborted, "VehicleID is required.");
            }
        }

        /// <summary>
        /// Does the UPP prompting for Odometer.
        /// </summary>
        public async Task GetOdometerAsync(InputRequestDto request, FleetDto output)
        {
            // Odometer is required if GetOdometer() is called
            request.PromptType = InputPromptType.Odometer;

            Log.Debug("PIN pad prompting for Odometer", this.RequestGuid);
            output.FleetOdometer = await GetInputAsync(request).ConfigureAwait(false);

            // An empty odometer aborts the transaction flow rather than returning an empty value.
            if (string.IsNullOrEmpty(output.FleetOdometer))
            {
                throw new PinPadException(TransactionFlowStatus.Aborted, "Odometer is required.");
            }
        }

        /// <summary>
        /// Sets the UPP's fields 33.09.T9C00:1:J,T9F4C:4:CX,
        /// Which indicates continue on next 33.09 message call
        /// </summary>
        public override async Task SetEmvTDataToResumeEmvAsync()
        {
            // Builds the 33.09 packet from fixed pieces: the prefix, the two-character 00, two
            // single 0 flags, then separator-delimited fields holding J in the first and two empty
            // fields after it.
            StringBuilder request = new StringBuilder("33.09.");
            request.Append("00");
            request.Append("0");
            request.Append("0");
            request.Append(PinPadTransport.StringFs);
            request.Append("J");
            request.Append(PinPadTransport.StringFs);
            request.Append(PinPadTransport.StringFs);

            var response = await this.Transport.WriteReadPacketAsync(request.ToString(), NonUserInputTimeout).ConfigureAwait(false);

            // response contains:             "33.09.00"
            const int minimumResponseLength = 8; // "33.09." + "00"

            // The shortest acceptable reply is the six-character prefix plus a two-character
            // status. This check runs on the first reply, before ReadFor3301Response may
            // substitute another packet.
            if (response.Length < minimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 33.09. response length=" + response.Length.ToString());
            }

            // ReadFor3301Response gets the sent request text and a 3000 ms limit; the packet it
            // returns is the one validated below.
            response = await ReadFor3301Response(response, request.ToString(), 3000).ConfigureAwait(false);
            var responseString = response.ToAsciiString();
            const int StatusCodeIndex = 6;
            const int StatusCodeLength = 2;

            if (responseString.StartsWith("33.09.") == false)
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + " : IngenicoRBA or IngenicoUPP 33.09. response type=" + responseString);
            }

            // Status is the two characters after the prefix. Example: "33.09.00" yields 00 and
            // passes, while "33.09.01" yields 01 and throws.
            var statusCode = responseString.Substring(StatusCodeIndex, StatusCodeLength);

            if (statusCode != "00")
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + " : IngenicoRBA or IngenicoUPP 33.09. status code=" + statusCode);
            }
        }
        #endregion
        #region Pin Pad methods
        /// <inheritdoc cref="PinPadClient.ConfigureAsync"/>
        public override async Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            // Guarantees IdleScreen exists before either branch writes to it.
            if (this.IdleScreen == null)
            {
                this.IdleScreen = new PinPadIdleScreenConfig();
            }

            // First configuration: the full EMV setup runs once. Later calls only refresh the idle
            // screen when it changed.
            if (!this.IsConfigured)
            {
                var ingenicoContract = new IngenicoPinPadEmvContract
                {
                    RbaType = this.rbaType,
                    PinPadConfiguration = this.pinPadConfiguration,
                    ApplicationVersion = this.GetApplicationVersion(this.ApplicationVersion),
                    FileDownloader = this.fileDownloader,
                    PciVersion = this.PciVersion
                };

                // Contactless EMV stays enabled only if both the request and the pad allow it. The
                // narrowed value is written back onto the event args, so the caller sees it too.
                configurationBeginningEventArgs.EmvContactlessEnabled = this.CanDoContactlessIccCardEntry && configurationBeginningEventArgs.EmvContactlessEnabled;

                // Set IsOffline True
                await emvConfiguration.OfflineAsync(1000).ConfigureAwait(false);

                // Configuration flags are copied before the EMV step; a null
                // IsDisplayCustomAidScreen is treated as false.
                this.IsDebitSupported = configurationBeginningEventArgs.IsDebitSupported;
                this.IsDebitRefundSupported = configurationBeginningEventArgs.IsDebitRefundSupported;
                this.IsDisplayCustomAidScreen = configurationBeginningEventArgs.IsDisplayCustomAidScreen ?? false;
                this.PreferredAid = configurationBeginningEventArgs.PreferredAid;
                this.WaitForCardToBeRemoved = configurationBeginningEventArgs.WaitForCardToBeRemoved;

                // Offline form is set after the pad is taken offline and before the update message
                // is shown.
                await this.emvConfiguration.SetOfflineFormAsync().ConfigureAwait(false);

                var messages = new PinPadPromptMessagesLocalized(this.CultureInfo);

                Log.Info("CultureInfo:  " + this.CultureInfo.DisplayName + " " + this.CultureInfo.TwoLetterISOLanguageName + " " + this.CultureInfo.IetfLanguageTag + " Sample Prompt for 'Updating Please Wait:' " + messages.UpdatingPleaseWait);

                // Blocks the calling thread until the update message is shown, then pauses 10 ms
                // before EMV configuration starts.
                this.ShowPinPadMessageAsync(messages.UpdatingPleaseWait + "...").GetAwaiter().GetResult();

                await Task.Delay(10).ConfigureAwait(false);

                // The contract built above carries the RBA type, application version, downloader
                // and PCI version into the EMV configuration step.
                await this.emvConfiguration.ConfigEmvAsync(configurationBeginningEventArgs, Guid.NewGuid(), ingenicoContract).ConfigureAwait(false);

                await this.SetRebootTimeAsync(configurationBeginningEventArgs.RebootTime).ConfigureAwait(false);

                await this.ConfigureBarcodeReader(configurationBeginningEventArgs.CancellationToken).ConfigureAwait(false);

                // Idle screen values are stored only after EMV, reboot time and barcode setup
                // succeed, so a failure earlier leaves the pad unconfigured.
                this.IdleScreen.Message = configurationBeginningEventArgs.IdlePrompt;
                this.IdleScreen.Image = configurationBeginningEventArgs.IdleImage;
                this.configIdleImage = configurationBeginningEventArgs.IdleImage;
                this.WaitForCardToBeRemoved = configurationBeginningEventArgs.WaitForCardToBeRemoved;
                this.isUnattended = configurationBeginningEventArgs.IsUnattended;
                // Set before ResetAsync so that call takes the configured path, which resets the
                // pad and shows the idle screen; without it a non-cloud pad would skip both.
                this.IsConfigured = true;
                await this.ResetAsync().ConfigureAwait(false);
                // The EMV configuration step requests the reboot. The flag is cleared before
                // rebooting, so the request does not persist.
                if (this.emvConfiguration.RebootDevice)
                {
                    this.emvConfiguration.RebootDevice = false;
                    await new RebootMessage(this.Transport).RebootAsync(true, false, 15).ConfigureAwait(false);
                }
            }
            else if (this.IdleScreen.Message != configurationBeginningEventArgs.IdlePrompt || this.configIdleImage != configurationBeginningEventArgs.IdleImage || configurationBeginningEventArgs.UpdateLaneRequest == true)
            {
                // Reconfigure path for an already configured pad. It runs only when the idle
                // prompt or the raw idle image differs from the stored values, or when the caller
                // asks for a lane update; clearing the flag on the args stops the same request
                // from repeating it.
                this.IdleScreen.Message = configurationBeginningEventArgs.IdlePrompt;
                this.IdleScreen.Image = configurationBeginningEventArgs.IdleImage;
                this.configIdleImage = configurationBeginningEventArgs.IdleImage;
                configurationBeginningEventArgs.UpdateLaneRequest = false;

                // Only a non-empty image is loaded. LoadIdleImage's result replaces
                // IdleScreen.Image, while configIdleImage keeps the configured value.
                if (!string.IsNullOrEmpty(this.IdleScreen.Image))
                {
                    this.IdleScreen.Image = await this.ingenicoUppPinPadAutomaticFile.LoadIdleImage(this.IdleScreen.Image, configurationBeginningEventArgs.UnitTest).ConfigureAwait(false);
                }

                // Always uses the UPP idle helper here, without the FormVersion check that
                // ResetAsync performs.
                await this.ingenicoUppPinPadIdle.GoIdleAsync(this.RequestGuid, this.IdleScreen).ConfigureAwait(false);
            }
        }
        #endregion

        #region Overriden methods

        /// <summary>
        /// UPP resume calls go through the shared helper with false as the second argument.
        /// </summary>
        protected override Task SetEmvTagDataToResumeEmvForUPP(string reqCommandType)
        {
            return SetEmvTagDataToResumeEmv(reqCommandType, false);
        }

        /// <summary>
        /// State saving, restoring and clearing are no-ops on UPP; each completes immediately.
        /// </summary>
        protected override async Task SaveStateAsync()
        {
            await Task.FromResult(0);
        }

        protected override async Task RestoreStateAsync()
        {
            await Task.FromResult(0);
        }

        protected override async Task ClearStateAsync()
        {
            await Task.FromResult(0);
        }

        /// <summary>
        /// Expects Track2EquivalentData as colon-separated text with the KSN in part 0 and the
        /// encrypted data in part 3; parts 1 and 2 are not read. Returns null when the tag is
        /// missing and throws when there are fewer than four parts. Example: "K:x:y:D" gives KSN K
        /// and data D.
        /// </summary>
        protected override EncryptedContactlessIccCardData GetEncryptedContactlessIccCardData(TlvCollection tags)
        {
            if (tags.ContainsKey(EmvTag.Track2EquivalentData) == false)
            {
                return null;
            }

            var emvTrack2String = tags[EmvTag.Track2EquivalentData].ToAsciiString();
            var emvTrack2StringSplit = emvTrack2String.Split(':');

            if (emvTrack2StringSplit.Length < 4)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoUpp EMV tags has invalid encrypted track 2 data");
            }

            var returnValue = new EncryptedContactlessIccCardData
            {
                EncryptedData = emvTrack2StringSplit[3],
                EncryptedDataKsn = emvTrack2StringSplit[0],
                Encryption = this.cardDataEncryption == CardDataEncryptionTdesDukpt ? EmvDataEncryption.TdesDukpt : EmvDataEncryption.SredKey
            };

            // The PIN block tag is split at a fixed offset: the first 16 characters are the KSN
            // and the rest is the block. A 32-character value gives two 16-character halves; fewer
            // than 16 characters makes Substring throw.
            if (tags.ContainsKey(EmvTag.PinBlock))
            {
                var pinDataString = tags[EmvTag.PinBlock].ToAsciiString();
                var ksn = pinDataString.Substring(0, 16);
                var blockData = pinDataString.Substring(16);
                returnValue.CardPinData = new PinData(ksn, blockData);
            }

            return returnValue;
        }

        /// <summary>
        /// Waits for the contactless EMV response and turns its tags into card data, translating
        /// failures into aborted, timeout or read-failed errors.
        /// </summary>
        protected override async Task<CardData> GetIccContactlessCardData(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            GetEmvResponseWithTagsResponse emvResponseTags = new GetEmvResponseWithTagsResponse();

            try
            {
                // Canada doesn't support refund, so the check does not apply to them
                // Also, if Full Refund feature is enabled, host can approve even when card limit exceeded,
                // which requires STON (we do not support for contactless).
                // Hence skip this check if Full Refund present on the Issuer/Merchant account type mapping is true
                if (!getCardEntryBeginningEventArgs.IsCanadaProcessor && getCardEntryBeginningEventArgs.TransactionType == TransactionType.Refund && !getCardEntryBeginningEventArgs.IsFullRefundEnabled)
                {
                    // Both branches wait up to UserInputTimeout and reject any other response
                    // type. The refund branch accepts Track2 data or a confirmation; the other
                    // branch accepts an authorization request or a confirmation.
                    emvResponseTags = await this.GetEmvResponseWithTagsAsync(new EmvResponseWithTagsType[] { EmvResponseWithTagsType.Track2EquivalentData, EmvResponseWithTagsType.AuthorizationConfirmation }, initialTimeout: UserInputTimeout, cardDataEntryMethod: CardDataEntryMethods.ContactlessIcc, isCanadaProcessor: getCardEntryBeginningEventArgs.IsCanadaProcessor, transactionType: TransactionType.Refund).ConfigureAwait(false);
                    if (emvResponseTags.Type != EmvResponseWithTagsType.Track2EquivalentData && emvResponseTags.Type != EmvResponseWithTagsType.AuthorizationConfirmation)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "IngenicoUpp invalid response type returned for GetIccContactlessCardData");
                    }
                }
                else
                {
                    emvResponseTags = await this.GetEmvResponseWithTagsAsync(new EmvResponseWithTagsType[] { EmvResponseWithTagsType.AuthorizationRequest, EmvResponseWithTagsType.AuthorizationConfirmation }, initialTimeout: UserInputTimeout, cardDataEntryMethod: CardDataEntryMethods.ContactlessIcc, isCanadaProcessor: getCardEntryBeginningEventArgs.IsCanadaProcessor, transactionType: TransactionType.Undefined).ConfigureAwait(false);
                    if (emvResponseTags.Type != EmvResponseWithTagsType.AuthorizationRequest && emvResponseTags.Type != EmvResponseWithTagsType.AuthorizationConfirmation)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "IngenicoUpp invalid response type returned for GetIccContactlessCardData");
                    }
                }

                return GetClearOrEncryptedContactlessCardDataAsync(emvResponseTags.Tags, false);
            }
            catch (Exception ex)
            {
                // Exceptions are normalised: Aborted becomes a fresh Aborted exception, a Timeout
                // status or a TimeoutException becomes a plain TimeoutException, and anything else
                // becomes a contactless-read-failed error embedding the original exception text.
                var pinPadException = ex as PinPadException;

                if (pinPadException != null)
                {
                    if (pinPadException.Status == TransactionFlowStatus.Aborted)
                    {
                        throw new PinPadException(TransactionFlowStatus.Aborted, "IngenicoRBA or IngenicoUPP command cancelled.");
                    }
                    else if (pinPadException.Status == TransactionFlowStatus.Timeout)
                    {
                        throw new TimeoutException();
                    }
                }
                else if (ex is TimeoutException)
                {
                    throw new TimeoutException();
                }

                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.ContactlessReadFailed + $" : IngenicoUpp can't read contactless tags for GetEmvResponseWithTagsAsync:{ex}");
            }
        }

        /// <summary>
        /// The incoming response is replaced at once by a fresh packet read with UserInputTimeout.
        /// The packet returned is either that first packet or the authorization request that
        /// follows a Track2 packet.
        /// </summary>
        protected override async Task<byte[]> ContactlessEmvResponse(byte[] response, TransactionType transactionType, StringBuilder emvTags)
        {
            response = await this.ReadPacketAsync(UserInputTimeout).ConfigureAwait(false);

            string emvResponseString02 = response.ToAsciiString();

            #region Fleet tag response
            // For Visa Fleet packets, the TDF30 field is copied into emvTags. Example: if the text
            // after the first separator is "A<FS>TDF30:xx<FS>B<FS>", trailing separators are
            // trimmed and "TDF30:xx", up to the next separator, is appended. If TDF30 is the last
            // field, no separator follows and Substring throws.
            if (emvResponseString02.Contains("VISA FLEET") && emvResponseString02.Contains("TDF30"))
            {
                int index30 = emvResponseString02.IndexOf(PinPadTransport.StringFs);
                string emvResponseFleetString = emvResponseString02.Substring(index30 + 1);
                emvResponseFleetString = emvResponseFleetString.TrimEnd(PinPadTransport.FsChar);
                int indexstr = emvResponseFleetString.IndexOf("TDF30");
                int length = emvResponseFleetString.IndexOf(PinPadTransport.StringFs, indexstr) - indexstr;
                emvTags.Append(emvResponseFleetString.Substring(indexstr, length));
            }
            #endregion

            // Logs the first five characters, the message type, of the packet.
            Log.Debug("Message type from Card read:" + (emvResponseString02 ?? "NOTAGS").Substring(0, 5), this.RequestGuid);

            #region Contactless tag response
            // Handles a Track2 packet that arrives before the authorization packet: packets are
            // read and discarded until one starts with the authorization request or confirmation
            // prefix, and each read may wait UserInputTimeout.
            if (emvResponseString02.StartsWith(EmvTrack2EquivalentDataMessage))
            {
                // Sometimes 33.04 is received first then only 33.01
                var nextResponse = await this.ReadPacketAsync(UserInputTimeout).ConfigureAwait(false);
                string nextEmvResponseString = nextResponse.ToAsciiString();

                while (emvResponseString02.StartsWith(EmvTrack2EquivalentDataMessage) && (!nextEmvResponseString.StartsWith(EmvAuthorizationRequest) && !nextEmvResponseString.StartsWith(EmvAuthorizationConfirmationResponse)))
                {
                    nextResponse = await this.ReadPacketAsync(UserInputTimeout).ConfigureAwait(false);
                    nextEmvResponseString = nextResponse.ToAsciiString();
                }

                // If we got EMV_TAGS with a pin entry error, we should process it so we can include the card data with any errors
                if (nextEmvResponseString != null && nextEmvResponseString.StartsWith(EmvAuthorizationConfirmationResponse) && nextEmvResponseString.Contains(EmvPinEntryCancelCode))
                {
                    await GetIngenicoEMVTagResponse.HandleEmvResponseWithTags(nextResponse, IsUppDevice());
                }

                // A confirmation leads to waiting for the suspended-flow packet, and the original
                // Track2 packet is still returned. An authorization request replaces the returned
                // packet and triggers the confirmation handling.
                if (nextEmvResponseString.StartsWith(EmvAuthorizationConfirmationResponse))
                {
                    await WaitFor33EMVFlowSuspendedResponse();
                }
                else
                {
                    if (nextEmvResponseString.StartsWith(EmvAuthorizationRequest))
                    {
                        response = nextResponse;
                    }

                    if (nextEmvResponseString.StartsWith(EmvAuthorizationRequest))
                    {
                        await HandleEmvAuthorizationConfirmationMessage();
                    }
                }
            }

            // Also covers the case where the first packet is itself a confirmation carrying the
            // PIN entry cancel code.
            if (emvResponseString02 != null && emvResponseString02.StartsWith(EmvAuthorizationConfirmationResponse) && emvResponseString02.Contains(EmvPinEntryCancelCode))
            {
                await GetIngenicoEMVTagResponse.HandleEmvResponseWithTags(response, IsUppDevice());
            }
            #endregion

            // Marks the session as contactless so the next cloud ResetAsync sends the offline
            // command through ContactlessOffline.
            ContactlessTransaction = true;
            return response;
        }

        /// <summary>
        /// Reads contact chip data while collecting unsolicited packets from the transport event;
        /// those packets feed GetEmvResponseWithTagsHandleAsynchronouslyReceivedPackets.
        /// </summary>
        protected override async Task<CardData> GetIccCardData(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            // Hook up to the transport's received packet event so we can see if we got a response to the
            // Initiate Contact EMV transaction if request
            this.Transport.AsynchronousPacketReceived += TransportOnAsynchronousPacketReceived;

            try
            {
                // On an S3000 with contactless EMV allowed, transaction type and amount are sent
                // after the tag response instead of before; every other model sends them first.
                // The model comparison ignores case through ToUpper.
                if (!(this.Model.ToUpper() == "S3000" && getCardEntryBeginningEventArgs.IsContactlessEmvEntryAllowed))
                {
                    //set transaction type
                    await SetTransactionType(getCardEntryBeginningEventArgs.TransactionType).ConfigureAwait(false);
                    //set amount to extradata
                    await SetAmountAsync(getCardEntryBeginningEventArgs.PurchaseAmount).ConfigureAwait(false);
                }

                // if the EMV = Use Terminal Setting Only then skip sending the 331R
                if (this.ExternalAidSettingOnDevice == "1")
                {
                    await this.SetEmvTagDataToResumeEmv("R", false);
                }

                // 3. send 33.00.If (or .00.If), wait for 33.02.(Track2) then wait for 33.01.(error) or 33.00.(AID)
                GetEmvResponseWithTagsResponse emvResponseWithTags = await this.GetEmvResponseWithTagsAsync(new EmvResponseWithTagsType[] { EmvResponseWithTagsType.Track2EquivalentData, EmvResponseWithTagsType.AuthorizationConfirmation }, initialTimeout: UserInputTimeout, cardDataEntryMethod: CardDataEntryMethods.ContactIcc, isCanadaProcessor: getCardEntryBeginningEventArgs.IsCanadaProcessor, transactionType: TransactionType.Undefined).ConfigureAwait(false);

                // Terminal capability is rewritten only for fleet-enabled, non-Canadian
                // transactions on application major version 7 or higher. The card AID tag is
                // rendered as hex without dashes, so bytes A0 00 00 00 03 become "A000000003".
                if (!getCardEntryBeginningEventArgs.IsCanadaProcessor && getCardEntryBeginningEventArgs.IsFleetEnabled && this.GetApplicationVersion(this.ApplicationVersion).MajorVersion >= 7)
                {
                    var cardAID = BitConverter.ToString(emvResponseWithTags.Tags[EmvTag.ApplicationIdentifierCard]).Replace("-", "");
                    await this.ChangeTerminalCapabilityAsync(getCardEntryBeginningEventArgs.TerminalCapability, cardAID).ConfigureAwait(false);
                }

                if (this.Model.ToUpper() == "S3000" && getCardEntryBeginningEventArgs.IsContactlessEmvEntryAllowed)
                {
                    //set transaction type
                    await SetTransactionType(getCardEntryBeginningEventArgs.TransactionType);
                    //set amount to extradata
                    await SetAmountAsync(getCardEntryBeginningEventArgs.PurchaseAmount);
                }

                // Only Track2EquivalentData is accepted; a confirmation response ends here with an
                // error, after any S3000 amount step above has run.
                if (emvResponseWithTags.Type != EmvResponseWithTagsType.Track2EquivalentData)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "IngenicoUPP invalid response type returned for GetIccCardData");
                }
                await ProcessTokenData(getCardEntryBeginningEventArgs, emvResponseWithTags.Tags.Keys.ToArray()).ConfigureAwait(false);
                return await GetClearOrEncryptedIccCardDataAsync(emvResponseWithTags.Tags).ConfigureAwait(false);
            }
            finally
            {
                // Unsubscribes and clears the collected packets on every exit, failure included,
                // so the next card read starts with an empty list.
                this.Transport.AsynchronousPacketReceived -= this.TransportOnAsynchronousPacketReceived;
                AsynchronousReceivedPackets.Clear();
            }
        }

        /// <summary>
        /// Same colon-split format as the contactless variant: the KSN is in part 0, the data in
        /// part 3, at least four parts are required, and null is returned without the tag.
        /// </summary>
        protected override EncryptedContactIccCardData GetEncryptedIccCardData(TlvCollection tags)
        {
            if (tags.ContainsKey(EmvTag.Track2EquivalentData) == false)
            {
                return null;
            }

            var emvTrack2String = tags[EmvTag.Track2EquivalentData].ToAsciiString();
            var emvTrack2StringSplit = emvTrack2String.Split(':');

            if (emvTrack2StringSplit.Length < 4)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoUPP EMV tags has invalid encrypted track 2 data");
            }

            var returnValue = new EncryptedContactIccCardData
            {
                EncryptedData = emvTrack2StringSplit[3],
                EncryptedDataKsn = emvTrack2StringSplit[0],
                Encryption = this.cardDataEncryption == CardDataEncryptionTdesDukpt ? EmvDataEncryption.TdesDukpt : EmvDataEncryption.SredKey
            };

            // There is no PIN block from the pin pad on UPP

            return returnValue;
        }

        /// <summary>
        /// Queries status 27 and acts on the single-character result. Only 1, R or - lead to
        /// card-removal waiting and a result prompt; any other value does nothing.
        /// </summary>
        protected override async Task HandleSuspendedEMVFlowAsync(OfflineProcessingResult offlineProcessingResult, BeginningEventArgs beginEventArgs)
        {
            string contactlessTransaction = await this.SendStatusMessage(27, 1).ConfigureAwait(false);

            // Display a locally generated status message based on the result returned in the 33.01 tag DF05
            if (string.Equals(contactlessTransaction, "1") || string.Equals(contactlessTransaction, "R") || string.Equals(contactlessTransaction, "-"))
            {
                // The removal wait is given Int32.MaxValue milliseconds, so in effect it has no
                // time limit, and the first-call flag is set before it.
                if (this.WaitForCardToBeRemoved)
                {
                    this.isCardRemoveMethodCalledForFirstTime = true;

                    // wait till card removed for 33.01 CONTACTLESS-WAVE2 param 0026 = 1 card will be removed
                    await this.WaitForCardToBeRemovedAsync(Int32.MaxValue, true).ConfigureAwait(false);
                }

                var finalizeOfflineBeginEventArgs = beginEventArgs as FinalizeTransactionBeginningEventArgs;

                // The prompt is shown for non-finalize events that are not refunds and for
                // finalize events that are not offline, and never for cash-out. An offline
                // finalize cannot reach this branch, so Prompt or DeclinePrompt is chosen by
                // whether offlineProcessingResult is Approved.
                if (finalizeOfflineBeginEventArgs == null && beginEventArgs.TransactionType != TransactionType.Refund || finalizeOfflineBeginEventArgs != null && !finalizeOfflineBeginEventArgs.IsOfflineTransaction)
                {
                    if (beginEventArgs.TransactionType != TransactionType.CashOut)
                    {
                        await this.ingenicoPinPadDisplay.DisplayTextAsync(offlineProcessingResult == OfflineProcessingResult.Approved || finalizeOfflineBeginEventArgs?.IsOfflineTransaction == true ? beginEventArgs.Prompt : beginEventArgs.DeclinePrompt, this.RequestGuid).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only after a contactless read has flagged the session. It sends the offline packet
        /// with a 5 s limit, waits 150 ms, then clears the flag, so the command is sent once per
        /// contactless session.
        /// </summary>
        private async Task ContactlessOffline()
        {
            //Issue for some lane of void WAit Card remove
            if (ContactlessTransaction)
            {
                int timeout = 5000; //using higher timeout because no RCTs were coming back as read contactless spec is default 5s
                await Transport.WriteReadPacketAsync("00.0000", timeout).ConfigureAwait(false);
                await Task.Delay(150);
                ContactlessTransaction = false;
            }
        }

        protected override async Task DisplayContactlessLimitExceededForm()
        {
            List<UpdateTextItem> updateText = new List<UpdateTextItem>
            {
                new UpdateTextItem
                {
                    Id = "promptline1",
                    Text = "314",
                    Type = UpdateTextItem.ControlType.TextField
                }
            };

            await ingenicoFormEntry.FormEntryAsync("msg.k3z", updateText, null, null, false).ConfigureAwait(false);
            await Task.Delay(3000).ConfigureAwait(false);
        }

        /// <inheritdoc cref="IDevice.DisplayAsync"/>
        public override async Task DisplayAsync(ScrollingDisplayData scrollingData)
        {
            // Scrolling is supported only on the listed models, compared case-insensitively.
            // Variable 104 is set to the line item before scrolling. Other models throw
            // PinPadNotSupportedException with the model in the message.
            if (this.Model.ToUpper() == "L5000" || this.Model.ToUpper() == "L7000" || this.Model.ToUpper() == "M5000" || this.Model.ToUpper() == "L8000" || this.Model.ToUpper() == "L3600")
            {
                await this.pinPadConfiguration.SetVariable("104", scrollingData.LineItem);

                await this.ingenicoPinPadDisplay.ScrollAsync(scrollingData, this.RequestGuid).ConfigureAwait(false);
            }
            else
            {
                throw new PinPadNotSupportedException(ScrollingDisplayIsNotSupported + Model + ".");
            }
        }

        /// <summary>
        /// Scans packets collected during GetIccCardData in arrival order, and only
        /// authorization-confirmation packets count. The first one carrying the card-removed code
        /// throws, and the first carrying card-not-supported or either card-data-invalid code is
        /// returned. Other confirmations are skipped, and null means nothing matched.
        /// </summary>
        protected override byte[] GetEmvResponseWithTagsHandleAsynchronouslyReceivedPackets()
        {
            foreach (var responsePacket in AsynchronousReceivedPackets)
            {
                if (responsePacket != null)
                {
                    var responsePacketString = responsePacket.ToAsciiString();

                    if (responsePacketString.StartsWith(EmvAuthorizationConfirmationResponse))
                    {
                        if (responsePacketString.Contains(ErrorResponseCodeCardRemoved))
                        {
                            throw new PinPadException(PinPadErrorCode.CardRemoved, "The cardholder removed the card before any data was obtained.");
                        }
                        else
                        {
                            if (responsePacketString.Contains(ErrorResponseCodeCardNotSupported))
                            {
                                return responsePacket;
                            }
                            else if (responsePacketString.Contains(ErrorResponseCodeCardDataInvalidFallbackNotAllowed))
                            {
                                return responsePacket;
                            }
                            else if (responsePacketString.Contains(ErrorResponseCodeCardDataInvalid))
                            {
                                return responsePacket;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only a smart-card source may fall back; any other source throws with the status in the
        /// message. For a smart card, the EMV transaction is restarted and the method waits for an
        /// authorization confirmation with NonUserInputTimeout, discarding the returned tags.
        /// </summary>
        protected override async Task HandleFallBack(string status, string source, string onDemandCardReadCommand, string onDemandCardReadSourceSmartCard)
        {
            // If card is read with magstripe after an emv card responded with failure, do the normal 33.06 and 33.09 
            // 33.06 to read the next card
            if (source != onDemandCardReadSourceSmartCard)
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidCardRead + " : IngenicoRBA or IngenicoUPP " + onDemandCardReadCommand + " error s=" + status);
            }

            // On 33.03 for a failed magetic read, restart the EMV processing
            await this.SendInitiateEmvTransactionAsync();

            // On 33.09 for an EMV card, get the appropriate EMV response
            await this.GetEmvResponseWithTagsAsync(new EmvResponseWithTagsType[] { EmvResponseWithTagsType.AuthorizationConfirmation }, initialTimeout: NonUserInputTimeout, cardDataEntryMethod: CardDataEntryMethods.ContactIcc, isCanadaProcessor: false, transactionType: TransactionType.Undefined).ConfigureAwait(false);
        }

        /// <summary>
        /// QuickChip transactions skip the confirmation exchange and keep the tags already on
        /// returnValue. Other transactions send the confirmation and replace returnValue.Tags with
        /// the final response's tags.
        /// </summary>
        protected override async Task CheckContactlessFinalizedTrack(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs, FinalizedTransactionData returnValue)
        {
            // QuickChip enabled EMV contact transactions can bypass 33.04 step, so that there will be no need to call AuthCon again.
            if (!finalizeTransactionEventArgs.QuickChipEnabled)
            {
                await this.SendEmvAuthorizationConfirmationAsync(finalizeTransactionEventArgs.ResponseTags, finalizeTransactionEventArgs.ProcessedOnline, finalizeTransactionEventArgs.Approved, finalizeTransactionEventArgs.CardDataEntryMethod).ConfigureAwait(false);
                var finalEmvReponseWithTags = await GetEmvResponseWithTagsAsync(new EmvResponseWithTagsType[] { EmvResponseWithTagsType.AuthorizationConfirmation }, initialTimeout: NonUserInputTimeout, cardDataEntryMethod: finalizeTransactionEventArgs.CardDataEntryMethod, isCanadaProcessor: false, transactionType: TransactionType.Undefined).ConfigureAwait(false);
                returnValue.Tags = finalEmvReponseWithTags.Tags;
            }

            // A signature is captured only when the transaction was approved and a signature was
            // requested.
            if (finalizeTransactionEventArgs.Approved && finalizeTransactionEventArgs.GetSignature)
            {
                await this.PopulateSignatureResult(returnValue, getSignatureEntryBeginningEventArgs).ConfigureAwait(false);
            }

            // Issuer script results are read from whichever tag set is on returnValue at this
            // point.
            if (returnValue.Tags != null && returnValue.Tags.ContainsKey((EmvTag)IngenicoIssuerScriptResults))
            {
                PopulateIssuerScriptResults(returnValue.Tags);
            }
        }

        public override async Task<bool> IsCardInsertedRemovedWaitAync()
        {
            var cardStatusResponseStrings = await this.SendStatusMessage(02, 1).ConfigureAwait(false);
            var chipCardInserted = cardStatusResponseStrings;

            if (!EnvironmentUtility.IsMono())
            {
                if (chipCardInserted != "I")
                {
                    await Catch09CardStatusResponse().ConfigureAwait(false);
                }
            }
            else
            {
                await Catch09CardStatusResponse().ConfigureAwait(false);
            }
            return (chipCardInserted == "I");
        }

        /// <summary>
        /// Reads up to five packets with a 5 s limit each and stops at the first one starting with
        /// 33.01 or 09.02; after five other packets it returns without error. A TimeoutException
        /// becomes a PinPadException with the timeout code, and any other exception is swallowed.
        /// </summary>
        protected override async Task WaitFor33EMVFlowSuspendedResponse()
        {
            try
            {
                var i = 0;
                while (i < 5)
                {
                    byte[] response = await this.Transport.ReadPacketAsync(5000, true).ConfigureAwait(false);
                    if (response.ToAsciiString().StartsWith("33.01") || response.ToAsciiString().StartsWith("09.02"))
                    {
                        break;
                    }
                    i++;
                }
            }
            catch (Exception exception)
            {
                if (exception is TimeoutException)
                {
                    throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.PinPadNoResponse);
                }
            }
        }

        /// <summary>
        /// No suspension wait is needed on UPP; completes immediately.
        /// </summary>
        protected override async Task WaitForEMVFlowSuspensionAsync()
        {
            await Task.FromResult(0);
        }
        /// <summary>
        /// Keeps the text before the first dash and parses it as a Version, requiring major 7 or
        /// more. Example: "7.0.1-x" gives 7.0.1 and true, and "6.9" gives false. A lone "7" also
        /// gives false, because Version.TryParse needs at least major and minor parts.
        /// </summary>
        public static bool CheckFleetSupported(string applicationVersionString)
        {
            const int MinimumApplicationVersionForFleet = 7;

            string[] appVersion = applicationVersionString.Split('-');

            if (!Version.TryParse(appVersion[0], out var parsedAppversion))
            {
                return false;
            }
            if (parsedAppversion.Major < MinimumApplicationVersionForFleet)
            {
                return false;
            }
            return true;
        }

        #endregion
        #region DynaFlex Methods

        /// <summary>
        /// Reads the next packet through GetResponsePacket, so a read failure resets the pad and
        /// surfaces as a timeout. Only a 33.07 packet with status 0000 gets a reply; any other
        /// packet is consumed without an answer.
        /// </summary>
        public async Task ChangeTerminalCapabilityAsync(string terminalCapability, string cardAID)
        {
            byte[] response = await GetResponsePacket(NonUserInputTimeout).ConfigureAwait(false);
            string responseString = response.ToAsciiString();

            if (responseString.StartsWith($"33.07.0000{PinPadTransport.StringFs}"))
            {
                StringBuilder packetString = new StringBuilder($"33.07.0000{PinPadTransport.StringFs}");

                string aid;

                // AID taken from the pad's T84 field, with the length in hex. Example:
                // "T84:02:hABCD" splits into "", "02", "hABCD"; 2 bytes means four hex characters
                // after the h, giving "ABCD" and "T0084:0002:hABCD".
                if (responseString.Contains("T84"))
                {
                    string[] valueOfT = responseString.Split("T84");
                    string[] valueOfalengthaId = valueOfT[1].Split(":");
                    aid = valueOfalengthaId[2].Substring(1, Convert.ToInt32(valueOfalengthaId[1], 16) * 2);
                    packetString.Append($"T0084:00{valueOfalengthaId[1]}:h{aid}");
                }
                else
                {
                    // Without a T84 field, the AID read from the card is used, with its byte
                    // length in two hex digits. Example: "ABCD" has 4 characters, so 2 bytes gives
                    // "T0084:0002:hABCD".
                    aid = cardAID;
                    packetString.Append($"T0084:00{aid.Length / 2:X2}:h{aid}");
                }

                packetString.Append(PinPadTransport.StringFs);
                // Tag 9F33 is sent as 3 bytes. AIDs with the prefix shown get a fixed value, and
                // every other AID gets the caller's terminalCapability.
                packetString.Append($"T9F33:0003:h{(aid.StartsWith("A0000000049999") ? "E0B8C8" : terminalCapability)}");
                packetString.Append(PinPadTransport.StringFs);

                // Sent without waiting for a reply.
                await WritePacketAsync(packetString.ToString()).ConfigureAwait(false);
            }
        }

        #endregion

        #region Card Data
        /// <summary>
        /// Makes keyed-entry configuration 0007_0029 match whether a security code prompt is
        /// wanted, rewriting it only when the pad's value differs.
        /// </summary>
        protected override async Task<GetKeyedCardEntryBeginningEventArgs> SetupCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            var defaultEnterCardConfig = "1";
            var currentEnterCardConfig = defaultEnterCardConfig;

            // HACK: event args could be null if GetCardData service called directly, no problem at all
            var getKeyedCardEntryBeginningEventArgs = getCardEntryBeginningEventArgs as GetKeyedCardEntryBeginningEventArgs ?? new GetKeyedCardEntryBeginningEventArgs(BeginningEventAction.Skip);

            // A missing security code prompt selects setting 2 instead of 1.
            if (string.IsNullOrWhiteSpace(getKeyedCardEntryBeginningEventArgs.SecurityCodePrompt))
            {
                defaultEnterCardConfig = "2";
            }

            Log.Info("IngenicoRBA or IngenicoUPP, getting keyed card entry options");
            // The pad's stored setting replaces the initial value, so the comparison below is
            // against what the pad currently holds.
            var config = await this.pinPadConfiguration.GetConfigurationAsync("0007_0029").ConfigureAwait(false);
            currentEnterCardConfig = config;

            // Changing the setting requires the pad offline and, when removal waiting is on, no
            // card inserted within UserInputTimeout; a card still present fails the transaction.
            // Matching values skip the write.
            if (defaultEnterCardConfig != currentEnterCardConfig)
            {
                await OfflineAsync().ConfigureAwait(false);
                bool waitForCardToBeRemoved = WaitForCardToBeRemoved;
                if (waitForCardToBeRemoved && !await WaitForCardToBeRemovedAsync(UserInputTimeout,false).ConfigureAwait(false))
                {
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionFailedCardInserted);
                }

                Log.Info("IngenicoRBA or IngenicoUPP, setting keyed card entry options");
                await this.pinPadConfiguration.SetConfigurationAsync("0007_0029", defaultEnterCardConfig).ConfigureAwait(false);
            }

            return getKeyedCardEntryBeginningEventArgs;
        }

        /// <summary>
        /// Caches the encryption setting that the encrypted ICC helpers read to choose between
        /// TdesDukpt and SredKey.
        /// </summary>
        protected override async Task GetCardDataEncryption()
        {
            this.cardDataEncryption = await this.pinPadConfiguration.GetConfigurationAsync(ConfigIdCardDataEncryption).ConfigureAwait(false);
        }

        /// <summary>
        /// Parses the separator-split track payload: field 0 is track 1, field 1 is track 2, and
        /// field 2 is an optional colon-split encrypted block with the KSN in part 0, a type code
        /// in part 1 and the data in part 3. The returned object is clear or encrypted depending on
        /// that block.
        /// </summary>
        public override async Task<CardData> GetSwipedCardDataAsync(string trackData)
        {
            CardDataEncryption encryption = CardDataEncryption.Clear;         
            // Read from the pad on every call, rather than taken from the cached
            // cardDataEncryption field.
            string DeviceCardDataEncryption = await this.pinPadConfiguration.GetConfigurationAsync(ConfigIdCardDataEncryption).ConfigureAwait(false);

            var fields = trackData?.Split(PinPadTransport.FsChar);
            // The encrypted track will be sent in a SRED tag (field 4) with ? as track 1 , track 2 in fields[0] and fields[1]  and fields[3] for SDE
            if (fields.IsEmptyOrNull<string>() || fields.Length < 2)
            {
                throw new PinPadException(
                    PinPadErrorCode.Error,
                    $"IngenicoUPP card data response data has to few fields count={fields?.Length}");
            }
          
            // Common card data is fetched before the tracks are examined; it supplies the masked
            // tracks built below.
            var cardData = await GetCommonCardDataAsync().ConfigureAwait(false);
            SwipedCardData returnValue = null;

            // Track 2 is checked first so a record exists even when track 1 is blank; blank or
            // whitespace fields are left unset, and null is returned when both are blank and no
            // block follows.
            if (!string.IsNullOrWhiteSpace(fields[1]))
            {
                returnValue = new SwipedCardData
                {
                    Track2 = fields[1],
                };
            }
            if (!string.IsNullOrWhiteSpace(fields[0]))
            {
                if (returnValue == null)
                {
                    returnValue = new SwipedCardData();
                }

                returnValue.Track1 = fields[0];
            }

            // Encrypted track data, parse it with same method previously done for OnGuardSDE but for UPP devices.
            // Have to get the EMV position here and only parse it if it's 0
            if (fields.Length < 3 || string.IsNullOrWhiteSpace(fields[2]))
            {
                // No PIN to look at
                return returnValue;
            }

            // Fewer than two colon parts means there is no type code, so the clear tracks are
            // returned.
            string[] EmvData = fields[2].Split(':');
            if (EmvData.Length < 2)
            {
                return returnValue;
            }

            var dataEncryption = EmvData[1];

            // Encryption kind: a pad set to OnGuard SDE always gives EncryptSDE. Otherwise type 4
            // gives EncryptVSRED when both clear tracks are present and EncryptSDE when either is
            // blank, types 1 and 2 give EncryptSDE, and any other type returns null, dropping the
            // clear tracks as well.
            if (DeviceCardDataEncryption == CardDataEncryptionOnGuardSDE)
            {
                encryption = CardDataEncryption.EncryptSDE;
            }
            else if (dataEncryption == "4")
            {
                // if all track data only then
                if (string.IsNullOrWhiteSpace(returnValue.Track1) || string.IsNullOrWhiteSpace(returnValue.Track2))
                {
                    encryption = CardDataEncryption.EncryptSDE;
                }
                else
                {
                    encryption = CardDataEncryption.EncryptVSRED;
                }
            }
            else if (dataEncryption == "1" || dataEncryption == "2")
            {
                encryption = CardDataEncryption.EncryptSDE;
            }
            else
            {
                return null;
            }

            //Return the track read in the preview fields if no encrypted data was found
            if (EmvData.Length < 2)
            {
                if (returnValue == null)
                {
                    returnValue = new SwipedCardData();
                }

                returnValue.Track3 = fields[2];
            }
            else if (!string.IsNullOrWhiteSpace(fields[2]))
            {
                // The result becomes an EncryptedSwipedCardData carrying the encryption chosen
                // above, and the clear track strings are copied back onto it at the end.
                var encryptedSwipedCardData = new EncryptedSwipedCardData
                {
                    Encryption = encryption
                };
                returnValue = encryptedSwipedCardData;

                //Populate the track based on the card data encryption configuration value
                if (dataEncryption == "1")
                {
                    encryptedSwipedCardData.EncryptedTrack1 = EmvData[3];
                    encryptedSwipedCardData.EncryptedTrack1Ksn = EmvData[0];
                    encryptedSwipedCardData.MaskedTrack1 = cardData.AccountNumber + "^" + cardData.TrackOneName + "^" + cardData.ExpirationDate + cardData.ServiceCode;
                }
                else if (dataEncryption == "4")
                {
                    if (string.IsNullOrWhiteSpace(fields[0]))
                    {
                        encryptedSwipedCardData.Encryption = CardDataEncryption.EncryptSDE;
                    }
                    else
                    {
                        encryptedSwipedCardData.EncryptedTrack1Ksn = EmvData[0];
                        encryptedSwipedCardData.EncryptedTrack1 = EmvData[3];
                        encryptedSwipedCardData.MaskedTrack1 = cardData.AccountNumber + "^" + cardData.TrackOneName + "^" + cardData.ExpirationDate + cardData.ServiceCode;
                    }

                    encryptedSwipedCardData.EncryptedTrack2Ksn = EmvData[0];
                    encryptedSwipedCardData.EncryptedTrack2 = EmvData[3];
                    encryptedSwipedCardData.MaskedTrack2 = cardData.AccountNumber + "=" + cardData.ExpirationDate + cardData.ServiceCode;
                }
                else
                {
                    encryptedSwipedCardData.EncryptedTrack2 = EmvData[3];
                    encryptedSwipedCardData.EncryptedTrack2Ksn = EmvData[0];
                    encryptedSwipedCardData.MaskedTrack2 = cardData.AccountNumber + "=" + cardData.ExpirationDate + cardData.ServiceCode;
                }

                if (!string.IsNullOrWhiteSpace(fields[0]))
                {
                    returnValue.Track1 = fields[0];
                }

                returnValue.Track2 = fields[1];
            }
            return returnValue;
        }
        #endregion
        #region UPP MSD/EMV
        protected override void HandleMSDTransactionForUpp(string status, string source)
        {
            // END USER DIRECTIVE: Card is not supported for tap.
            if (status == "B" && source == "C")
            {
                throw new TransactionFlowException("ApplicationBlocked", TransactionFlowStatus.MsdApplicationBlocked);
            }

            //END USER DIRECTIVE: Bad read. Use other forms of payment.
            else if (source == "C" && status == "N")
            {
                throw new TransactionFlowException("CardNotSupported", TransactionFlowStatus.CardNotSupported);
            }

            else if (source == "C" && status != "I")
            {
                throw new TransactionFlowException("Contactless MSD is not supported", TransactionFlowStatus.MsdNotAllowed);
            }
        }

        protected override async Task<bool> CheckInterfaceSwitchResponseForContactlessUpp(string status, string source)
        {
            string SwitchInterface = "I";

            if (source == "C" && status == SwitchInterface)
            {
                await RestoreAndClearStateEmvFlow(false, TransactionType.Undefined).ConfigureAwait(false);
                await DisplaySwitchInterfaceForm(status, SwitchInterface).ConfigureAwait(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Polls IsCardInsertedAsync back to back, with no delay or time limit, and returns once
        /// the pad reports no card.
        /// </summary>
        public async Task<bool> WaitForCardToBeRemovedAsync()
        {
            bool cardRemoved = true;
            while (cardRemoved)
            {
                cardRemoved = await IsCardInsertedAsync().ConfigureAwait(false);
            }

            return cardRemoved;
        }
        
        /// <summary>
        /// Shows the message form only when the status equals the switch value, then holds it for 3
        /// s.
        /// </summary>
        protected override async Task DisplaySwitchInterfaceForm(string status, string SwitchInterface)
        {
            if (status == SwitchInterface)
            {
                List<UpdateTextItem> updateText = new List<UpdateTextItem>
                {
                    new UpdateTextItem
                    {
                        Id = "promptline1",
                        Text = "291",
                        Type = UpdateTextItem.ControlType.TextField
                    }
                };

                await ingenicoFormEntry.FormEntryAsync("msg.k3z", updateText, null, null, false).ConfigureAwait(false);
                await Task.Delay(3000).ConfigureAwait(false);
            }
        }
        #endregion
        #region Card removal
        /// <summary>
        /// Clears the card from the pad after a transaction; true means the card was seen removed
        /// within the wait, and false covers every other outcome.
        /// </summary>
        public override async Task<bool> WaitToRemoveCardAsync()
        {
            try
            {
                // If last transaction timeout then send the cancel response
                if (this.isResponseTimeout)
                {
                    // The flag is cleared first. This branch sends the cancel packet and waits
                    // with the unbounded polling overload, then falls through to the reset and
                    // returns false.
                    this.isResponseTimeout = false;
                    await this.Transport?.WritePacketAsync("15.6");
                    await WaitForCardToBeRemovedAsync();
                }
                else
                {
                    var messages = new PinPadPromptMessagesLocalized(this.CultureInfo);
                    // Shows the localized remove-card prompt. True is returned only when removal
                    // waiting is enabled and the card is removed within UserInputTimeout, after
                    // DefaultDelay and a reset.
                    await RemoveCardWaitAsync(messages.RemoveCard);
                    if (this.WaitForCardToBeRemoved && await this.WaitForCardToBeRemovedAsync(UserInputTimeout, true))
                    {
                        await Task.Delay(this.DefaultDelay).ConfigureAwait(false);
                        await this.ResetAsync().ConfigureAwait(false);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not thrown; the flag is cleared and execution continues to
                // the final reset.
                this.isResponseTimeout = false; // Reset Flag
                Log.Error("IngenicoUPP Wait on Remove Card Request ", ex);
            }

            // Every path that did not return true resets the pad and returns false.
            await this.ResetAsync().ConfigureAwait(false);
            return false;
        }

        /// <summary>
        /// Characters the display cannot show are replaced with spaces. Unlike the other message
        /// forms here, this one returns without a pause.
        /// </summary>
        private async Task RemoveCardWaitAsync(string message)
        {
            var updateText = new List<UpdateTextItem>
            {
                new UpdateTextItem
                {
                    Id = "promptline1",
                    Text = this.ingenicoPinPadDisplay.SpacesForInvalidCharacters(message),
                    Type = UpdateTextItem.ControlType.TextField
                }
            };

            await this.ingenicoFormEntry.FormEntryAsync("msg.k3z", updateText, null, null, false);
        }

        /// <summary>
        /// Skips at most one leading card status packet: if the first packet is a 09 status, the
        /// next packet is read and returned whatever it is.
        /// </summary>
        protected override async Task<byte[]> GetCardDataResponse()
        {
            // Have to ignore 0927 responses because UPP doesn't send them
            var response = await base.GetCardDataResponse();

            var responseString = response.ToAsciiString();
            if (responseString.StartsWith(CardStatusMessage))
            {
                response = await base.GetCardDataResponse();
            }

            return response;
        }
        #endregion
    }
}
