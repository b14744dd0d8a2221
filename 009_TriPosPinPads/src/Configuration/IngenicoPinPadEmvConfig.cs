namespace TriPos.PinPads.Configuration
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Timers;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Display;
    using TriPos.PinPads.Exceptions;
    using TriPos.PinPads.Ingenico;
    using TriPos.PinPads.Transport;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Resources;
    using TriPos.Shared.Utilities;

    #endregion Using Directives

    /// <summary>
    /// Class IngenicoPinPadEmvConfig.
    /// </summary>
    public partial class IngenicoPinPadEmvConfig : IPinPadEmvConfig
    {
        #region Constants

        // TMC Cashback configuration values OSM 14.1 Page 145

        /// <summary>
        /// The configuration identifier cashback flow
        /// </summary>
        private const string ConfigIdCashbackFlow = "0002_0010";

        /// <summary>
        /// The cashback flow before pin entry
        /// </summary>
        private const string CashbackFlowBeforePinEntry = "0";

        // Variables for resetting STB miniportal

        /// <summary>
        /// The configuration identifier external STB search
        /// </summary>
        private const string ConfigIdExternalStbSearch = "0005_0002";

        /// <summary>
        /// The configuration identifier external STB search enabled via host
        /// </summary>
        private const string StbEnabledViaHost = "1";

        /// <summary>
        /// The configuration identifier STB wait time
        /// </summary>
        private const string ConfigIdExternalStbWaitTime = "0005_0005";

        /// <summary>
        /// The configuration identifier STB wait disabled
        /// </summary>
        private const string StbWaitDisabled = "0";

        /// <summary>
        /// The default for the config id language index that is used for the default language.
        /// </summary>
        protected const string ConfigIdDefaultLanguageIndex = "0007_0002";

        /// <summary>
        /// The defaultlanguage index for english
        /// </summary>
        protected const string DefaultLanguageEnglish = "1";

        /// <summary>
        /// The default for french
        /// </summary>
        protected const string DefaultLanguageFrench = "3";

        /// <summary>
        /// The configuration identifier for number of supported languages.
        /// </summary>
        protected const string ConfigIdNumberOfSupportedLanguages = "0007_0003";

        /// <summary>
        /// The number of supported languages only english
        /// </summary>
        protected const string NumberOfSupportedLanguagesEnglishOnly = "1";

        /// <summary>
        /// The number of supported languages both english and french
        /// </summary>
        protected const string NumberOfSupportedLanguagesEnglishAndFrench = "3";

        /// <summary>
        /// The configuration identifier send reset reply
        /// </summary>
        private const string ConfigIdSendResetReply = "0007_0009";

        /// <summary>
        /// The send reset response yes
        /// </summary>
        private const string SendResetReplyYes = "1";

        /// <summary>
        /// The configuration for beep volume.
        /// </summary>
        protected const string ConfigIdBeepVolume = "0007_0014";

        /// <summary>
        /// The default percent for the beep volume to be 5 percent.
        /// </summary>
        protected const string BeepVolumePercent = "5";

        /// <summary>
        /// The config id for on demand mode.
        /// </summary>
        protected const string ConfigIdOnDemandMode = "0007_0015";

        /// <summary>
        /// The on demand mode configuration option for manual.
        /// </summary>
        protected const string OnDemandModeManual = "1";

        /// <summary>
        /// Ingenico Display approved disapprove messages on Card Status
        /// </summary>
        private const string DisplayApprovedDisapproveMessageTimer = "0007_0022";

        /// <summary>
        /// Disabled display approve disaprove message
        /// </summary>
        private const string DisplayApprovedDisapproveMessageDisable = "0";

        /// <summary>
        /// The default display approve disapprove time
        /// </summary>
        private const string DisplayApprovedDisapproveMessageDefaultTime = "0";

        /// <summary>
        /// The configuration identifier for whether a user is allowed to cancel an operation that on demand has aborted.
        /// </summary>
        protected const string ConfigIdAllowOnDemandToCancelOnDemand = "0007_0028";

        /// <summary>
        /// The allow on demand to cancel on demand value.
        /// </summary>
        protected const string AllowOnDemandToCancelOnDemand = "1";

        /// <summary>
        /// The configuration identifier for how long the on demand results are displayed.
        /// </summary>
        protected const string ConfigIdDurationToDisplayOnDemandResults = "0007_0001";

        /// <summary>
        /// The display on demand result value.
        /// </summary>
        protected const string DisplayResultDurationDoNotShow = "0";

        /// <summary>
        /// Card status update tag id
        /// </summary>
        private const string ConfigIdCardStatusMessage = "0007_0047";

        /// <summary>
        /// Card status messase disabled configuration
        /// </summary>
        private const string CardStatusMessageDisabled = "0";

        /// <summary>
        /// The configuration identifier configuration signature send message when ready.
        /// </summary>
        protected const string ConfigIdSignatureSendMessageWhenReady = "0009_0002";

        /// <summary>
        /// The send message when ready configuration value.
        /// </summary>
        protected const string SignatureSendMessageWhenReady = "1";

        /// <summary>
        /// The configuration identifier configuration signature format.
        /// </summary>
        protected const string ConfigIdSignature_SignatureFormat = "0009_0005";

        /// <summary>
        /// The signature format configuration value.
        /// </summary>
        protected const string Signature_SignatureFormat = "9";

        /// <summary>
        /// The configuration identifier configuration signature block.
        /// </summary>
        protected const string ConfigIdSignatureBlockSize = "0009_0012";

        /// <summary>
        /// The signature block configuration value.
        /// </summary>
        protected const string SignatureBlockSize = "1000";

        /// <summary>
        /// The configuration identifier configuration signature maximum.
        /// </summary>
        protected const string ConfigIdSignatureMaximumSize = "0009_0014";

        /// <summary>
        /// The signature maximum configuration value.
        /// </summary>
        protected const string SignatureMaximumSize = "2000";

        /// <summary>
        /// The configuration identifier configuration signature send message type.
        /// </summary>
        protected const string ConfigIdSignatureSendMessageType = "0009_0015";

        /// <summary>
        /// The send message with block count configuration value.
        /// </summary>
        protected const string SignatureSendMessageWithBlockCount = "1";

        /// <summary>
        /// The configuration identifier configuration 0013 0014.
        /// </summary>
        protected const string ConfigIdAddSourceFieldTo23Response = "0013_0014";

        /// <summary>
        /// The value to add into configuration 0013 0014.
        /// </summary>
        protected const string AddSourceFieldTo23Response = "1";

        /// <summary>
        /// The configuration identifier configuration 0013 0017.
        /// </summary>
        protected const string ConfigIdAddSourceFieldTo31Response = "0013_0017";

        /// <summary>
        /// The value to add into configuration 0013 0017.
        /// </summary>
        protected const string AddSourceFieldTo31Response = "1";

        /// <summary>
        /// The configId for terminal country
        /// </summary>
        private const string ConfigIdTerminalCountry = "0007_0044";

        /// <summary>
        /// USA country Code
        /// </summary>
        private const string CountryUsa = "0";

        /// <summary>
        /// Can Country Code
        /// </summary>
        private const string CountryCan = "1";

        /// <summary>
        /// The p2pe key presence index4 variable
        /// </summary>
        protected const int P2peKeyPresenceIndex4Variable = 474;

        /// <summary>
        /// The p2pe key presence index5 variable
        /// </summary>
        protected const int P2peKeyPresenceIndex5Variable = 475;

        /// <summary>
        /// The ksn keys variable
        /// </summary>
        protected const int KsnKeysVariable = 810;

        /// <summary>
        /// The configuration identifier for whether to able to display the cvv or expiration month and year on the pin pad for pan entry
        /// </summary>
        protected const string ConfigIdDisplayEnterCard = "0007_0029";

        /// <summary>
        /// The Display Enter Card Expiration and CVV full configuration value.
        /// </summary>
        protected const string DisplayEnterCardExpirationCvv = "1";

        /// <summary>
        /// The Display Enter Card Expiration configuration value.
        /// </summary>
        protected const string DisplayEnterCardExpiration = "2";

        /// <summary>
        /// The offline form.
        /// </summary>
        private const string OfflineForm = "OFFLINE.K3Z";

        /// <summary>
        /// The configuration ID for the 0008_0001 variable.
        /// </summary>
        protected const string ConfigIdContactless = "0008_0001";

        /// <summary>
        /// The contactless disabled value.
        /// </summary>
        protected const string ContactlessDisabled = "0";

        /// <summary>
        /// The contactless EMV only value.
        /// </summary>
        protected const string ContactlessEmvOnly = "9";

        /// <summary>
        /// The contactless MSD only value.
        /// </summary>
        protected const string ContactlessMsdOnly = "1";

        /// <summary>
        /// The configuration id used for enabling magstrip only for EMV offline transactions
        /// </summary>
        protected const string ConfigIdEnableMagstripeOnly = "0008_0022";

        /// <summary>
        /// Magstripe only transactions flag value
        /// </summary>
        private const string MagstripeOnlyContactlessTransactions = "1";

        /// <summary>
        /// EMV And Magstripe contactless transactions
        /// </summary>
        protected const string EmvAndMagstripeContactlessTransactions = "0";

        /// <summary>
        /// Enable Magstripeonly variable
        /// </summary>
        private const string EnableMagstripeonly = "1";

        /// <summary>
        /// ConfigId for contactless Event delay time
        /// </summary>
        protected const string ConfigIdContactlessEventDelay = "0008_0010";

        /// <summary>
        /// ContactlessEventDelayTime
        /// </summary>
        private const string ContactlessEventDelayTime = "30";

        /// <summary>
        /// The configuration identifier for whether the device supports configuring for EMV transactions.
        /// </summary>
        private const string ConfigIdRegisterSupportsEmv = "0019_0001";

        /// <summary>
        /// The register does not supports EMV transactions value.
        /// </summary>
        private const string RegisterDoesNotSupportsEmv = "0";

        /// <summary>
        /// The register supports EMV transactions value.
        /// </summary>
        private const string RegisterSupportsEmv = "1";

        /// <summary>
        /// Indicates the full refund is enable
        /// </summary>
        private const string EnableFullRefund = "1";

        /// <summary>
        /// Indicates the partial refund is enable
        /// </summary>
        private const string EnablePartialRefund = "0";

        /// <summary>
        /// enable pin bypass in Kernel
        /// </summary>
        private const string EnablePinbypass = "1";

        /// <summary>
        /// disable pin bypass in Kernel
        /// </summary>
        private const string DisablePinbypass = "0";

        /// <summary>
        /// The PayPass Version
        /// </summary>
        private const string PaypassKernelVersion = "0008_0015";

        /// <summary>
        /// The PayPass prompt id for online authorization
        /// </summary>
        private const string OnlineAuthorizationPromptId = "0008_0025";

        /// <summary>
        /// The PayPass suppress online authorization prompt id
        /// </summary>
        private const string SuppressOnlineAuthorizationPromptId = "999";

        /// <summary>
        /// The configuration id of the PPad pin encryption method var
        /// </summary>
        protected const string ConfigIdPinEncryptionMethod = "0006_0007";

        /// <summary>
        /// The PPad pin encryption method enum value used by triPOS, "1" indicates that
        /// DUKPT PIN pad PIN encryption method will be used
        /// </summary>
        protected const string PinEncryptionMethodDUKPT = "1";

        /// <summary>
        /// The configuration Id of the PPad PIN Encryption Key Index var
        /// </summary>
        protected const string ConfigIdPinEncryptionKeyIndex = "0006_0008";

        /// <summary>
        /// The PPad PIN Encryption key index values
        /// </summary>
        protected const string PinEncryptionKeyIndex = "0";

        /// <summary>
        /// The configuration ID of the EMV Auto Select Language variable
        /// </summary>
        protected const string ConfigIdEmvAutoSelectLanguage = "0019_0002";

        /// <summary>
        /// The EMV Auto Select Language configuration option of no
        /// </summary>
        protected const string EmvAutoSelectLanguageNo = "0";

        /// <summary>
        /// The EMV Auto Select Language of yes
        /// </summary>
        protected const string EmvAutoSelectLanguageYes = "1";

        /// <summary>
        /// The configuration ID of the actual id of the load EMV Contact Config at boot.
        /// </summary>
        private const string ConfigIdLoadEmvContactConfigAtBoot = "0019_0010";

        /// <summary>
        /// The EMVCONTACT configuration file name.
        /// </summary>
        private const string ConfigLoadEmvContactConfigAtBoot = "EMVCONTACT2.XML";

        /// <summary>
        /// The configuration id of the EMV AID Selection variable.
        /// </summary>
        private const string ConfigIdEmvAidSelection = "0019_0003";

        /// <summary>
        /// The configuration option for cardholder to confirm application in order. (as opposed to
        /// application block ordering).
        /// </summary>
        private const string EmvCardholderConfirmInOrder = "1";

        /// <summary>
        /// The configuration option for whether or not interac is enabled on this device.
        /// </summary>
        private const string IsInteracEnabled = "0019_0007";

        /// <summary>
        /// The configuration option for whether or not canadian visa debit cards are allowed.
        /// </summary>
        private const string ConfigCanadianVisaDebit = "0019_0008";

        /// <summary>
        /// The Emv authorization response timeout configuration id
        /// </summary>
        private const string ConfigIdEmvAuthorizationResponseTimeout = "0019_0013";

        /// <summary>
        /// The EMV Authorization Response optional timeout
        /// </summary>
        private const string EmvAuthorizationResponseTimeout = "3000";

        /// <summary>
        /// The offline command.
        /// </summary>
        private const string OfflineCommand = "00.";

        /// <summary>
        /// The no errors with payload.
        /// </summary>
        private const string OfflineCommandReasonCodeNoErrors = "0000";

        /// <summary>
        /// The get variable command.
        /// </summary>
        private const string GetVariableCommand = "29.";

        /// <summary>
        /// The configuration command.
        /// </summary>
        private const string configurationCommand = "60.";

        /// <summary>
        /// The get variable status success.
        /// </summary>
        private const string GetVariableStatusSuccess = "2";

        /// <summary>
        /// The get variable status no data.
        /// </summary>
        private const string GetVariableStatusNoData = "6";

        /// <summary>
        /// String used to determine if the PINPad is configured to use EPS P2PE
        /// </summary>
        protected const string ConfigIdCardDataEncryption = "0091_0001";

        /// <summary>
        /// String used to determine if the PINPad is configured to use EPS P2PE
        /// </summary>
        private const string CardDataEncryptionEps = "3";

        /// <summary>
        /// String for configuring for On-Guard SDE
        /// </summary>
        protected const string CardDataEncryptionOnGuardSde = "19";

        /// <summary>
        /// String for configuring for On-guard TDES DUKPT
        /// </summary>
        protected const string CardDataEncryptionTdesDukpt = "11";

        /// <summary>
        /// String for configuring for On-guard TDES DUKPT FPE
        /// </summary>
        protected const string CardDataEncryptionOnGuardFPE = "2";

        /// <summary>
        /// Used to load EMV AIDs from external file
        /// </summary>
        private const string ExternalAidSelectionConfiguration = "0019_0020";

        /// <summary>
        /// The non user input timeout in milliseconds
        /// </summary>
        private const int NonUserInputTimeout = 10000;

        #endregion Constants

        #region Private Declarations

        /// <summary>
        /// The preferred AID Variable
        /// </summary>
        private static readonly List<string> DebitPreferenceBrandConfigVariables = new List<string>()
        {
            // MASTERCARD
            "0022_0001",
            // DCC Tango
            "0022_0002",
            // DISCOVER
            "0022_0003",
            // AMEX
            "0022_0004",
            // Visa
            "0022_0005",
            // STAR
            "0022_0006",
            // PULSE
            "0022_0007",
            // Maestro
            "0022_0008"
        };

        /// <summary>
        /// set to true when the rba file is updated. Default value is false
        /// </summary>
        private bool rbaUpdated = false;

        /// <summary>
        /// Indicates whether the UPP is validated.
        /// </summary>
        protected bool IsValidatedUpp;

        /// <summary>
        /// The automatic file update.
        /// </summary>
        protected IngenicoPinPadAutomaticFileUpdate automaticFileUpdate;

        #endregion Private Declarations

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IngenicoPinPadEmvConfig" /> class.
        /// </summary>
        /// <param name="transport">The transport.</param>
        public IngenicoPinPadEmvConfig(IPinPadTransport transport)
        {
            this.Transport = transport;
        }

        #endregion Constructors

        #region IPinPad Implementation

        /// <summary>
        /// Gets or sets the reboot device flag.
        /// </summary>
        public bool RebootDevice { get; set; }

        /// <summary>
        /// Gets or sets the transport.
        /// </summary>
        protected IPinPadTransport Transport { get; set; }

        /// <summary>
        /// Gets or sets the remove card prompt.
        /// </summary>
        /// <value>The remove card prompt.</value>
        public string RemoveCardPrompt { get; set; }

        #endregion IPinPad Implementation

        /// <summary>
        /// Loads the RBA resource for the selected RBA.
        /// </summary>
        /// <returns>
        /// A task that loads the RBA resource.
        /// </returns>
        private async Task AutomaticRBAUpdateAsync(IngenicoPinPadAutomaticFileUpdate fileUpdater, bool isCanadaProcessor)
        {
            // Any failure while loading the RBA marks the RBA as updated and is then rethrown. A
            // caller that keeps this instance and retries will see rbaUpdated set, which forces
            // the Canadian Visa Debit or Interac values to be written again.
            try
            {
                // This uses the automaticFileUpdate field, not the fileUpdater parameter. The
                // field must be assigned before this call.
                await automaticFileUpdate.LoadRbaResourceAsync(isCanadaProcessor);
            }
            catch
            {
                this.rbaUpdated = true;
                throw;
            }
        }

        protected virtual IngenicoPinPadAutomaticFileUpdate CreateIngenicoPinPadAutomaticFileUpdate(IngenicoPinPadEmvContract ingenicoContract)
        {
            var autofile = new IngenicoPinPadAutomaticFileUpdate(ingenicoContract.FileDownloader, ingenicoContract.PinPadConfiguration);
            return autofile;
        }

        /// <summary>
        /// Ingenico pads have no optional EMV flags to set, so nothing is applied and no restart is
        /// needed.
        /// </summary>
        public Task<bool> ConfigureEmvOptionalFlagsAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Configures the EMV.
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The configuration beginning event arguments.</param>
        /// <param name="requestGuid">The request GUID.</param>
        /// <param name="pinPadEmvContract">The pin pad EMV contract</param>
        public async Task ConfigEmvAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid, IPinPadEmvContract pinPadEmvContract)
        {
            // This is a direct cast, so a contract of any other type throws InvalidCastException.
            // ReconfigContactlessEmv uses "as" instead and silently does nothing.
            var ingenicoContract = (IngenicoPinPadEmvContract)pinPadEmvContract;

            // The key check comes first, so a pad without the index-4 P2PE key fails before any
            // file is downloaded.
            await this.CheckForValidPinPadP2peKeyAsync(requestGuid, ingenicoContract);

            // Create a new Pinpad Automatic File Update.
            this.automaticFileUpdate = this.CreateIngenicoPinPadAutomaticFileUpdate(ingenicoContract);
            // The RBA type and version must be set before the RBA, P2PE and resource loads that
            // follow, because they all run through this updater.
            this.automaticFileUpdate.SetPinPadRbaTypeAndVersion(ingenicoContract.RbaType, ingenicoContract.ApplicationVersion, ingenicoContract.IsValidatedUpp);

            await this.AutomaticRBAUpdateAsync(this.automaticFileUpdate, configurationBeginningEventArgs.Processor == ProcessorName.GallariaCert);

            // This runs after the RBA load, because a new RBA may reset the encryption setting. It
            // reloads P2PE settings if needed and throws if EPS is still not set.
            await this.CheckForEpsP2PeAsync(ingenicoContract, configurationBeginningEventArgs.Processor == ProcessorName.GallariaCert);

            // Load updated form resources
            await this.automaticFileUpdate.LoadFormsResource(false);

            // Load updated prompt resources
            await this.automaticFileUpdate.LoadPromptsResource(configurationBeginningEventArgs.Processor == ProcessorName.GallariaCert).ConfigureAwait(false);

            // Load updated secbin resources
            await this.automaticFileUpdate.LoadSecBinResource(configurationBeginningEventArgs.Processor == ProcessorName.GallariaCert).ConfigureAwait(false);

            // Load updated tags XML resources
            await this.automaticFileUpdate.LoadTagsXmlResource();

            // Load idle image
            configurationBeginningEventArgs.IdleImage = await this.automaticFileUpdate.LoadIdleImage(configurationBeginningEventArgs.IdleImage, false);

            if (configurationBeginningEventArgs.EmvEnabled)
            {
                // EMV enabled with a null configuration is rejected here. Later code, including
                // the Visa Debit read, assumes it is not null.
                if (configurationBeginningEventArgs.EmvConfiguration == null)
                {
                    throw new MissingConfigurationException("EMV is enabled but triPOS.EMV.config is empty. Either disable EMV or provide a valid triPOS.EMV.config file.");
                }

                await this.automaticFileUpdate.LoadEMVConfigFileAsync(configurationBeginningEventArgs);
            }

            // Set date-time on pinpad
            await ingenicoContract.PinPadConfiguration.SetDateTime();

            // Keys must be unique across the whole batch, because OrderedDictionary.Add throws on
            // a duplicate. Overrides that add variables must not reuse keys added here or in the
            // later steps.
            OrderedDictionary variables = this.ConfigureEmvVariables(configurationBeginningEventArgs);

            await this.ConfigureAutoRebootVariable(ingenicoContract, variables).ConfigureAwait(false);

            // setting the region of the pinpad by setting the country code
            if (configurationBeginningEventArgs.CountryCode == CountryCode.Can)
            {
                variables.Add(ConfigIdTerminalCountry, CountryCan);
            }
            else
            {
                variables.Add(ConfigIdTerminalCountry, CountryUsa);
            }

            //// never allow device beep and display for approved disapproved message
            variables.Add(DisplayApprovedDisapproveMessageTimer, DisplayApprovedDisapproveMessageDefaultTime);

            // EMV and Contactless logic tree
            EMVContactLessVariables(configurationBeginningEventArgs, ingenicoContract, variables);

            // Add CVM Modification variables
            FleetCvmModificationVariables(configurationBeginningEventArgs, ingenicoContract, variables);

            // iUC285 also gets a contactless event delay of 30.
            if (ingenicoContract.RbaType == RbaType.iUC285)
            {
                // Enabling contactless event delay because it is required for iUC285.
                variables.Add(ConfigIdContactlessEventDelay, ContactlessEventDelayTime);
            }

            // Recent TP code checks the EMV Enabled flag rather than an attribute of the terminal configuration.
            variables.Add(ConfigIdRegisterSupportsEmv, configurationBeginningEventArgs.EmvEnabled ? RegisterSupportsEmv : RegisterDoesNotSupportsEmv);

            if (configurationBeginningEventArgs.EmvEnabled)
            {
                this.AddEmvAutoSelectLanguageVariable(variables);

                variables.Add(ConfigIdLoadEmvContactConfigAtBoot, ConfigLoadEmvContactConfigAtBoot);

                // Load External EMV File
                variables.Add(ExternalAidSelectionConfiguration, 1);

                // Only iUC285 and S3000 get the cardholder-confirm AID selection variable.
                if (ingenicoContract.RbaType == RbaType.iUC285 || ingenicoContract.RbaType == RbaType.S3000)
                {
                    // for iUP285, we use EmvCardholderConfirmInOrder instead of the
                    // EmvBlockApplicationSelect.  Both do the same thing, but apparently it was changed in a newer
                    // version of the RBA.
                    variables.Add(ConfigIdEmvAidSelection, EmvCardholderConfirmInOrder);
                }

                // Add the remove card overlay if its specified. Empty strings are allowed, if specified.
                this.RemoveCardPrompt = configurationBeginningEventArgs.RemoveCardPrompt;

                variables.Add(ConfigIdEmvAuthorizationResponseTimeout, EmvAuthorizationResponseTimeout);

                // Add the Canadian Visa Debit setting if needed.
                string enableCanadianVisaDebit = configurationBeginningEventArgs.EmvConfiguration.CanadaVisaDebitAllowed ? "1" : "0";
                string currentCanadianVisaDebit = await ingenicoContract.PinPadConfiguration.GetConfigurationAsync(ConfigCanadianVisaDebit);
                // The write happens when the device value differs or when rbaUpdated is set. The
                // flag is cleared here, so only the first of these two checks can be forced by it.
                if (currentCanadianVisaDebit != enableCanadianVisaDebit || this.rbaUpdated)
                {
                    this.rbaUpdated = false;
                    // Set Reboot if going from supporting Canadian Visa Debit to not or vice versa
                    this.RebootDevice = true;
                    variables.Add(ConfigCanadianVisaDebit, enableCanadianVisaDebit);
                }

                // Suppress the online authorization prompt
                if (configurationBeginningEventArgs.Processor == ProcessorName.GallariaCert)
                {
                    variables.Add(OnlineAuthorizationPromptId, SuppressOnlineAuthorizationPromptId);
                }

                // Interac is enabled only for GallariaCert. Any change to it forces a reboot.
                string shouldInteracBeEnabled = configurationBeginningEventArgs.Processor == ProcessorName.GallariaCert ? "1" : "0";
                string interacConfiguration = await ingenicoContract.PinPadConfiguration.GetConfigurationAsync(IsInteracEnabled);
                // rbaUpdated was already cleared if the Visa Debit branch above ran, so this check
                // does not force a write in that case.
                if (interacConfiguration != shouldInteracBeEnabled || this.rbaUpdated)
                {
                    this.rbaUpdated = false;
                    this.RebootDevice = true;
                    variables.Add(IsInteracEnabled, shouldInteracBeEnabled);
                }

                variables.Add(ConfigIdPinEncryptionMethod, PinEncryptionMethodDUKPT);
                variables.Add(ConfigIdPinEncryptionKeyIndex, PinEncryptionKeyIndex);
            }

            // This reads the current preference from the first brand variable before it is
            // overwritten. The value is compared after the write to decide whether SetRebootValue
            // runs.
            var PreferedAidValue = await ingenicoContract.PinPadConfiguration.GetConfigurationAsync(DebitPreferenceBrandConfigVariables.FirstOrDefault()); //AID value can always be available for 0022_0001 as default value is 0.
            var AIDConfig = this.ResetAid();
            // The blanking is sent straight away in its own call, before the main variable batch.
            // Slots 1 to 16 are then rewritten by the later SetConfigurationAsync, and slots above
            // 16 stay blank.
            await ingenicoContract.PinPadConfiguration.SetConfigurationAsync(AIDConfig); //do not set debit aid variables for clear 'Visa debit' and 'Interlac' softkey.

            // set AIDs using new scheme.
            this.SetEmvVariables(configurationBeginningEventArgs, variables, ingenicoContract, requestGuid);

            // All collected variables are sent in one batch, in the order they were added.
            await ingenicoContract.PinPadConfiguration.SetConfigurationAsync(variables);

            // PreferredAid is an int, so it is compared as its decimal string, for example 1
            // becomes "1". An empty read from the device never equals it, so the reboot hook runs.
            if (PreferedAidValue != configurationBeginningEventArgs.PreferredAid.ToString())
            {
                this.SetRebootValue();
            }

            // The pad is put offline as the last step, with a 5-second allowance for the reply.
            await this.OfflineAsync(5000);
        }

        protected virtual void SetRebootValue()
        {
        }

        internal virtual async Task SetIdleScreenEmpty(IngenicoPinPadEmvContract ingenicoContract)
        {
            await Task.FromResult(0);
        }

        /// <summary>
        /// To configure the contactless EMV file and variable settings.
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The configuration beginning event arguments.</param>
        /// <param name="ingenicoContract">The ingenico contract.</param>
        /// <param name="variables">The variables.</param>
        protected virtual void EMVContactLessVariables(ConfigurationEvent configurationBeginningEventArgs,
                                                       IngenicoPinPadEmvContract ingenicoContract,
                                                       OrderedDictionary variables)
        {
            // EMV Contactless Enabled
            if (configurationBeginningEventArgs.EmvContactlessEnabled)
            {
                // EMV contactless explicitly allows both EMV and magstripe contactless. The MSD
                // and disabled branches leave that variable unchanged.
                variables.Add(ConfigIdEnableMagstripeOnly, EmvAndMagstripeContactlessTransactions);

                variables.Add(ConfigIdContactless, ContactlessEmvOnly);
            }
            else if (configurationBeginningEventArgs.ContactlessMsd)
            {
                variables.Add(ConfigIdContactless, ContactlessMsdOnly);
            }
            else
            {
                variables.Add(ConfigIdContactless, ContactlessDisabled);
            }
        }

        /// <summary>
        /// To make variable modification for FleetCVM.
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The configuration beginning event arguments.</param>
        /// <param name="ingenicoContract">The ingenico contract.</param>
        /// <param name="variables">The variables.</param>
        protected virtual void FleetCvmModificationVariables(ConfigurationEvent configurationBeginningEventArgs,
                                                             IngenicoPinPadEmvContract ingenicoContract,
                                                             OrderedDictionary variables)
        {
        }

        /// <summary>
        /// Configures the EMV variables.
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The configuration beginning event arguments.</param>
        /// <returns>An ordered dictionary.</returns>
        protected virtual OrderedDictionary ConfigureEmvVariables(ConfigurationEvent configurationBeginningEventArgs)
        {
            // Only EnglishUs supports a single language. Every other language code supports
            // English and French.
            var numberOfSupportedLanguages = configurationBeginningEventArgs.LanguageCode == LanguageCode.EnglishUs ? NumberOfSupportedLanguagesEnglishOnly : NumberOfSupportedLanguagesEnglishAndFrench;
            // French is the default only for FrenchCa. Every other code defaults to English.
            var defaultLanguage = configurationBeginningEventArgs.LanguageCode == LanguageCode.FrenchCanadian ? DefaultLanguageFrench : DefaultLanguageEnglish;
            var variables = new OrderedDictionary
                            {
                                // Configure the language settings
                                { ConfigIdNumberOfSupportedLanguages, numberOfSupportedLanguages },
                                { ConfigIdDefaultLanguageIndex, defaultLanguage },
                                // Beep volume must be enabled during voice comm (MSD offline approval).  Do not allow it to be silenced and turn it WAY down instead.
                                { ConfigIdBeepVolume, BeepVolumePercent },
                                // On demand mode must be enabled.
                                { ConfigIdOnDemandMode, OnDemandModeManual },
                                // Allow users to cancel on demand processing.
                                { ConfigIdAllowOnDemandToCancelOnDemand, AllowOnDemandToCancelOnDemand },
                                // Do not show the results of the on demand error.  We will display ourselves.
                                { ConfigIdDurationToDisplayOnDemandResults, DisplayResultDurationDoNotShow },
                                // Enable message on ready.
                                { ConfigIdSignatureSendMessageWhenReady, SignatureSendMessageWhenReady },
                                // Set Signature Block Size to 1000 Because of RBA Setting
                                { ConfigIdSignatureBlockSize, SignatureBlockSize },
                                // Set Signature Maximum Size to 2000 Because Default RBA does not support the RAW8 Setting
                                { ConfigIdSignatureMaximumSize, SignatureMaximumSize },
                                // Add source field to 3100 responses for triCert (fixes regression introduced in 6.2 causing
                                // the PinPadId to not be included in the transaction response when processing credit cards via
                                // triCert on Ingenico V[x]600)
                                { ConfigIdAddSourceFieldTo31Response, AddSourceFieldTo31Response },
                                // Add source field to 2300 responses for triCert (fixes regression introduced in 6.2 causing
                                // the PinPadId to not be included in the transaction response when processing credit cards via
                                // triCert on Ingenico V[x]600)
                                { ConfigIdAddSourceFieldTo23Response, AddSourceFieldTo23Response },
                                // Cashback before pin entry for international English Cash Card
                                { ConfigIdCashbackFlow, CashbackFlowBeforePinEntry },

                                // Coded as described in COMP TECH LTR - Building and Testing V(x)570, V(x)670, iSC250, iSC480, SP60 and SP40 SCA 07/25/2012
                                // to allow for “triPOS Demo” to show up in the list of Payment Applications on the EMV Configuration Screen on the SCA
                                { ConfigIdSendResetReply, SendResetReplyYes },
                                // Do not show card status messages
                                { ConfigIdCardStatusMessage, CardStatusMessageDisabled },
                                // Miniportal reset fix
                                { ConfigIdExternalStbSearch, StbEnabledViaHost },
                                { ConfigIdExternalStbWaitTime, StbWaitDisabled },
                                // More information needed to differentiate log messages
                                // Matched those in XPI Sample:1 to use send Message Type 1 which have the messages for 0009_0100, 0009_0101, 0009_0200, 0009_0201, 8000_0001 and 0008_0002 when signature is ready.
                                { ConfigIdSignatureSendMessageType, SignatureSendMessageWithBlockCount },
                                { ConfigIdDisplayEnterCard, configurationBeginningEventArgs.IsCscSupported ? DisplayEnterCardExpirationCvv : DisplayEnterCardExpiration },
                                { PaypassKernelVersion, (configurationBeginningEventArgs.EmvEnabled && configurationBeginningEventArgs.EmvContactlessEnabled) ? 3 : 2 }
                            };

            return variables;
        }

        /// <summary>
        /// Configures the Auto Reboot variables
        /// </summary>
        /// <param name="ingenicoContract">The ingenico pinpad contract object</param>
        /// <param name="variables">The variables.</param>
        protected virtual async Task ConfigureAutoRebootVariable(IngenicoPinPadEmvContract ingenicoContract, OrderedDictionary variables)
        {
            await Task.FromResult(0);
        }

        protected void AddEmvAutoSelectLanguageVariable(OrderedDictionary variables)
        {
            variables.Add(ConfigIdEmvAutoSelectLanguage, EmvAutoSelectLanguageYes);
        }

        /// <summary>
        /// Re-Configure Contactless EMV file and variable settings.
        /// </summary>
        /// <param name="requestGuid">The request GUID.</param>
        /// <param name="pinPadEmvContract">The pin pad EMV contract object.</param>
        public async Task ReconfigContactlessEmv(Guid requestGuid, IPinPadEmvContract pinPadEmvContract)
        {
            var ingenicoContract = pinPadEmvContract as IngenicoPinPadEmvContract;
            if (ingenicoContract != null)
            {
                // The current contactless value is read before going offline. This lets the
                // EMV-only write be skipped when the pad already has it.
                var currentContactlessConfigValue = await ingenicoContract.PinPadConfiguration.GetConfigurationAsync(ConfigIdContactless);
                await this.OfflineAsync(5000);
                // Magstripe-only is always written. The contactless mode is written only if it
                // differs, which avoids an extra write.
                OrderedDictionary variables = new OrderedDictionary { { ConfigIdEnableMagstripeOnly, EnableMagstripeonly } };
                await ingenicoContract.PinPadConfiguration.SetConfigurationAsync(variables);

                if (currentContactlessConfigValue != ContactlessEmvOnly)
                {
                    variables = new OrderedDictionary { { ConfigIdContactless, ContactlessEmvOnly } };
                    await ingenicoContract.PinPadConfiguration.SetConfigurationAsync(variables);
                }

                await this.OfflineAsync(5000);
            }
        }

        /// <summary>
        /// Set the Pinpad in an offline state.
        /// </summary>
        /// <param name="timeout">The timeout in ms.</param>
        /// <returns>Task</returns>
        public async Task OfflineAsync(int timeout = 1000)
        {
            // Reason code "0000" follows the "00." command, giving "00.0000".
            await this.Transport.WritePacketAsync(OfflineCommand + OfflineCommandReasonCodeNoErrors);
            try
            {
                await this.Transport.ReadPacketAsync(timeout, true);
            }
            catch (TimeoutException)
            {
                // allow timeout, because some pinpads do not send back 00.0 on poweron
            }
        }

        /// <summary>
        /// Set the offline form on the pinpad.
        /// </summary>
        /// <returns>Task.</returns>
        public Task SetOfflineFormAsync()
        {
            // This writes block 30, index 1 as the offline form name, and the block is padded to
            // two digits ("30").
            return SetConfiguration(30, 1, OfflineForm);
        }

        /// <summary>
        /// Sets a pinpad configuration variable.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <param name="index">The index.</param>
        /// <param name="variable">The variable.</param>
        /// <returns>A Task.</returns>
        private async Task SetConfiguration(int block, int index, string variable)
        {
            StringBuilder configurationCommandString = new StringBuilder(configurationCommand);
            // The block is zero-padded to two digits and separated from the index and value by the
            // group separator. For example, block 30, index 1 gives "60.30", GS, "1", GS, then the
            // value.
            configurationCommandString.AppendFormat("{0:D2}", block);
            configurationCommandString.Append(PinPadTransport.StringGs);
            configurationCommandString.Append(index);
            configurationCommandString.Append(PinPadTransport.StringGs);
            configurationCommandString.Append(variable);
            await this.Transport.WriteReadPacketAsync(Encoding.ASCII.GetBytes(configurationCommandString.ToString()), 1500);
        }

        /// <summary>
        /// Checks for p2pe key asynchronously.
        /// </summary>
        /// <param name="requestGuid">The request unique identifier.</param>
        /// <param name="ingenicoContract"></param>
        /// <returns>A Task</returns>
        protected virtual async Task CheckForValidPinPadP2peKeyAsync(Guid requestGuid, IngenicoPinPadEmvContract ingenicoContract)
        {
            var ksnKeys = await this.GetVariableAsync(KsnKeysVariable);

            Log.Debug("Injected KSNs: " + ksnKeys, requestGuid);
            // Only index 4 is checked. The KSN read is logged only and does not affect the
            // outcome.
            ingenicoContract.IsP2peEncryptionKeyInIndex4 = (await this.GetVariableAsync(P2peKeyPresenceIndex4Variable) == "1");

            if (!ingenicoContract.IsP2peEncryptionKeyInIndex4)
            {
                throw new PinPadException(PinPadErrorCode.MissingP2peKey, "Missing P2PE key, cannot proceed with PINpad configuration.");
            }
        }

        /// <summary>
        /// Gets the variable async.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <returns>A Task</returns>
        protected async Task<string> GetVariableAsync(int variable)
        {
            StringBuilder getVariableCommandString = new StringBuilder(GetVariableCommand);
            getVariableCommandString.Append("00");
            // The variable id is zero-padded to six digits after "00". For example, 474 gives
            // "29.00000474".
            getVariableCommandString.AppendFormat("{0:D6}", variable);

            var responseData = await this.Transport.WriteReadPacketAsync(getVariableCommandString.ToString(), NonUserInputTimeout);
            if (responseData == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 29. response is null");
            }

            // The reply must be at least as long as "29." plus one status character before it is
            // parsed.
            if (responseData.Length < GetVariableCommand.Length + 1)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 29. response len=" + responseData.Length);
            }

            var responseType = responseData.ToAsciiString();
            if (!responseType.StartsWith(GetVariableCommand))
            {
                throw new PinPadException(
                    PinPadErrorCode.Error,
                    ErrorMessages.InvalidResponse + " : IngenicoRBA or IngenicoUPP 29. response type=" + responseType.Substring(0, GetVariableCommand.Length));
            }

            var status = responseType.Substring(GetVariableCommand.Length, 1);
            // Status "2" returns data and "6" means the variable is unset. Any other status
            // throws.
            if (status != GetVariableStatusSuccess && status != GetVariableStatusNoData)
            {
                throw new PinPadException(
                    PinPadErrorCode.Error,
                    "IngenicoRBA or IngenicoUPP 29. response error s=" + status);
            }

            // The value starts at character 11, which skips the 3-character prefix, the
            // 1-character status and "00" plus the 6-digit id. Status "6" returns an empty string.
            return status == GetVariableStatusSuccess ? responseType.Substring(11) : string.Empty;
        }

        /// <summary>
        /// Checks the EPS P2PE configuration.  Loads of the configuration is not set correctly
        /// </summary>
        protected virtual async Task CheckForEpsP2PeAsync(IngenicoPinPadEmvContract ingenicoContract, bool isCanadaProcessor = false)
        {
            var cardData = await ingenicoContract.PinPadConfiguration.GetConfigurationAsync(ConfigIdCardDataEncryption);

            // A re-read follows even when no load happens, so an EPS value already present passes
            // without a download.
            if (cardData != CardDataEncryptionEps)
            {
                // Need to load SDV settings
                await this.automaticFileUpdate.LoadP2PeResourceAsync();
            }

            // The re-read confirms the P2PE load took effect. Without EPS, configuration stops
            // here.
            cardData = await ingenicoContract.PinPadConfiguration.GetConfigurationAsync(ConfigIdCardDataEncryption);
            if (cardData != CardDataEncryptionEps)
            {
                throw new PinPadException(PinPadErrorCode.CardDataEncryptionNotEnabled, "IngenicoRba not configured for EPS P2PE.");
            }
        }

        /// <summary>
        /// A simple EMV setting to determine how to setup the brand for the device.
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The configuration event.</param>
        /// <param name="variables">The ordered dictionary.</param>
        /// <param name="ingenicoContract"></param>
        /// <param name="requestGuid">The unique request identifier.</param>
        private void SetEmvVariables(ConfigurationEvent configurationBeginningEventArgs, OrderedDictionary variables, IngenicoPinPadEmvContract ingenicoContract, Guid requestGuid)
        {
            // With EMV disabled or no EMV configuration, no prompt, AID or debit preference
            // variables are added. Slots 1 to 32 stay at the blanks that were already written.
            if (!configurationBeginningEventArgs.EmvEnabled)
            {
                // EMV disabled - do nothing
                Log.Info("IngenicoRBA or IngenicoUPP not configuring EMV because EmvEnable is false", requestGuid);
                return;
            }

            if (configurationBeginningEventArgs.EmvConfiguration == null)
            {
                // this is a misconfiguration of the application
                Log.Warn("IngenicoRBA or IngenicoUPP not configuring EMV because EmvConfiguration is null", requestGuid);
                return;
            }

            // full refund flag setting
            var fullRefundFlag = configurationBeginningEventArgs.IsFullRefundEnabled ? EnableFullRefund : EnablePartialRefund;
            // The refund flag is the last field of both prompt strings, so IsFullRefundEnabled
            // picks "1" and anything else picks "0". For example, with full refund enabled the
            // host prompt string ends in "88E 1".
            string hostPromptsConfigValue = string.Format("1 0 2  0  14 99999 1 1 0 0      0 130 0 1 0 D 0 0 88E {0}", fullRefundFlag);
            string signaturePromptsConfigValue = string.Format("1 0 4  0  14 99999 1 1 0 0      0 131 0 1 0 D 1 1 C8E {0}", fullRefundFlag);

            if (ingenicoContract.RbaType == RbaType.iUC285)
            {
                // iUC285 devices always get fixed prompt strings whose refund field is "0". They
                // ignore IsFullRefundEnabled and differ from the shared strings in one column.
                variables.Add("0011_0001", "1 0 2  0   0 99999 1 1 0 0      0 130 0 1 0 D 0 0 88E 0");
                variables.Add("0011_0002", "1 0 4  0   0 99999 1 1 0 0      0 131 0 1 0 D 1 1 C8E 0");
            }
            else
            {
                variables.Add("0011_0001", hostPromptsConfigValue);
                variables.Add("0011_0002", signaturePromptsConfigValue);
            }

            // AIDs must be set in an enumerated order.
            var rid = 1;

            foreach (EmvRidConfiguration configuration in configurationBeginningEventArgs.EmvConfiguration.RidConfigurations)
            {
                // The AIDs configurations will come in groups of RIDs.  The actual length of the variable ID is the
                // RID without consideration of the prefix of the grouping.

                if (rid > 16)
                {
                    Log.Warn(string.Format("IngenicoRBA or IngenicoUPP EMV configurations exceeds maximum allowed {0}", 16), requestGuid);
                    break;
                }

                if (configuration.AidConfigurations != null)
                {
                    foreach (EmvAidConfiguration aidConfiguration in configuration.AidConfigurations)
                    {
                        if (rid > 16)
                        {
                            break;
                        }

                        // The AID is the RID followed by the PIX. Any AID containing this value
                        // collapses to exactly that value, so several PIX variants map to one
                        // entry.
                        string aid = configuration.Rid + aidConfiguration.Pix;

                        if (aid.Contains("A0000000049999"))
                        {
                            aid = "A0000000049999";
                        }

                        // For a reference on how the EmvBrand XPI flag is determined, see:
                        // Ingenico OSM 13.1 Part 4: 20.55 - 00 - EMV Configuration
                        // This section discusses the MVT section 4.5.3 which states which AIDs are supported based on SPECIFIC AIDs.
                        string brandFlag = "00";

                        TriPos.Shared.Utilities.EmvUtility.EmvBrand emvBrand = EmvUtility.GetBrandForAid(aid);

                        string emvFormat = this.GetEmvConfigFormat(emvBrand);

                        // Brands with no case here keep the flag "00".
                        switch (emvBrand)
                        {
                            case TriPos.Shared.Utilities.EmvUtility.EmvBrand.Interac:

                                brandFlag = "04"; // 4.5.3 - VISA DEBIT
                                break;
                            case TriPos.Shared.Utilities.EmvUtility.EmvBrand.Visa:

                                brandFlag = "05"; // 4.5.3 - VISA
                                break;
                            case TriPos.Shared.Utilities.EmvUtility.EmvBrand.MasterCard:

                                brandFlag = "01"; // 4.5.3 - MAESTRO/MCARD
                                break;
                            case TriPos.Shared.Utilities.EmvUtility.EmvBrand.AmericanExpress:

                                brandFlag = "02"; // 4.5.3 - AMEX CPAY
                                break;
                            case TriPos.Shared.Utilities.EmvUtility.EmvBrand.Discover:

                                brandFlag = "03"; // 4.5.3 - DISC
                                break;

                            default:
                                break;
                        }

                        // A common US debit AID gets a no-CVM flag of "1". Every other AID gets
                        // "0".
                        var noCvmFlag = EmvUtility.IsCommonUsDebitAid(aid) ? "1" : "0";
                        string bypassPin = ShouldBypassEmvPin(configurationBeginningEventArgs.Processor, ingenicoContract.RbaType);
                        string bypassAtcPin = ShouldBypassContactlessEmvPin(ingenicoContract.RbaType);
                        var configValue = string.Empty;

                        // The brand format uses placeholders {0} to {2} only: the AID padded to 16
                        // characters, the brand flag, and the no-CVM flag. The refund and bypass
                        // arguments are ignored unless an override format refers to {3} to {5}.
                        configValue = string.Format(emvFormat, aid, brandFlag, noCvmFlag, fullRefundFlag, bypassPin, bypassAtcPin);

                        // We only want our EMV configuration variables to go between 0021_0001 and 0021_0016 for the RBA.
                        // sending configuration more than 16 to RBA was causing iChargeUC285 RBA application to crash, 16 is max supported by Chipdoc.
                        // Ingenico RBA releases 54900 & 54919 's AID Selector method supports upto 16
                        string configurationId = string.Format("{0}{1:D4}", "0021_", rid);
                        variables.Add(configurationId, configValue);
                        rid++;
                    }
                }
            }

            this.SetDebitAidPreference(variables, configurationBeginningEventArgs.PreferredAid, requestGuid);
        }

        /// <summary>
        /// to reset Debit Aid variable
        /// </summary>
        private OrderedDictionary ResetAid()
        {
            var rid = 1;
            OrderedDictionary variables = new OrderedDictionary();
            // All 32 AID slots are blanked with a single space, which is twice the 16 that
            // SetEmvVariables fills. Any slot left from an earlier, longer configuration is
            // cleared before the new AIDs are written.
            for (rid = 1; rid <= 32; rid++)
            {
                string configurationId = string.Format("{0}{1:D4}", "0021_", rid);

                variables.Add(configurationId, " ");
            }

            return variables;
        }

        /// <summary>
        /// if Bypass EMV is allowed
        /// </summary>
        private string ShouldBypassEmvPin(ProcessorName processor, RbaType rbaType)
        {
            var result = EnablePinbypass;

            // Software  PIN Bypass on Canada Debit Cards is not supported

            if (rbaType == RbaType.S4000 || (processor == ProcessorName.GallariaCert))
            {
                result = DisablePinbypass;
            }

            return result;
        }

        /// <summary>
        /// if Bypass ATC EMV is allowed
        /// </summary>
        private string ShouldBypassContactlessEmvPin(RbaType rbaType)
        {
            // Contactless PIN bypass depends only on the device type: S4000 gets "0", and
            // everything else gets "1".
            if (rbaType == RbaType.S4000)
            {
                return DisablePinbypass;
            }

            return EnablePinbypass;
        }

        /// <summary>
        /// Formats an EMV configuration.
        /// </summary>
        /// <returns>Returns the Format.</returns>
        protected virtual string GetEmvConfigFormat()
        {
            // Ingenico OSM 13.1 Part 4: 20.55 - 00 - EMV Configuration
            return "{0,-16} FF 1 {1} {2} 0 0 1";
        }

        /// <summary>
        /// Formats an EMV configuration.
        /// We do not allow set AID
        ///   FF 1 00 | 01 | 02 | 03 | 04 | 05 {0.AndSynchronous Card} 00 | 01 | 02 | 03 {0.And BypassVoice} 00 | 01 (Optional - not required)
        /// 00 = Do not accept the AID
        /// 01 = Accept the AID
        /// 02 = Accept the AID and MUST use the AID
        /// 03 = Force the Final Select to be controlled by the tag 9F20 (T. CVM RESULTS) for the AID
        /// AND
        /// {0.And Synchronous Card} is set as follows: - MANDATORY TAG
        /// 04 = Synchronous Support using standard Asynchronous Exchange Protocol APDUs
        /// 05 = Synchronous Support using Pseudo-Remote APDUS
        /// AND
        /// {0.And Software PINBypass} is set as follows: - OPTIONAL TAG. If not sent, it defaults to 00
        /// 00 = Software PIN Bypass not supported,
        /// 01 = Software PIN Bypass supported and always active.
        /// </summary>
        /// <returns>Returns the Format.</returns>
        /// <param name="emvBrand">The EMV brand.</param>
        protected virtual string GetEmvConfigFormat(EmvUtility.EmvBrand emvBrand)
        {
            // Ingenico OSM 13.1 Part 4: 20.55 - 00 - EMV Configuration
            return "{0,-16} FF 1 {1} {2} 0 0 1";
        }

        /// <summary>
        /// Indicates which brand of debit, if both USA/Canada Debit AIDs are enabled and the device
        /// detects a common Debit AID during an EMV Transaction.
        /// </summary>
        /// <param name="variables">OrderedDictionary</param>
        /// <param name="aidPreference">0 = No Preference 1 = Prefer US Common Debit Aid 2 = prefer
        /// Global Debit AID</param>
        /// <param name="requestGuid">The requestGuid</param>
        private void SetDebitAidPreference(OrderedDictionary variables, int aidPreference, Guid requestGuid)
        {
            // 0 = No Preference 1 = Prefer US Common Debit Aid 2 = prefer Global Debit AID
            Log.Info($"preferredAid set to  {aidPreference}.  Settings:  0 = No Preference, 1 = Prefer US Common Debit Aid, 2 = prefer Global Debit AID", requestGuid);
            foreach (var key in DebitPreferenceBrandConfigVariables)
            {
                // All eight brand variables get the same preference value, which is boxed as an
                // int. OrderedDictionary.Add throws if a key is already present, so these keys
                // must not be added earlier in the batch.
                variables.Add(key, aidPreference);
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets or sets the device screen.
        /// </summary>
        /// <value>The display.</value>
        public IPinPadDisplay Display { get; set; }
    }
}
