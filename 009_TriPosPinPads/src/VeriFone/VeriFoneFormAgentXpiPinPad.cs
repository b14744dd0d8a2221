/*
 * Drives a VeriFone terminal that runs a form application alongside an XPI payment application
 * over one transport. Card, PIN, keyed and EMV steps go through the base XPI class, and each is
 * wrapped so the xpiModeOn flag is set on entry and cleared in a finally block. Prompts,
 * signatures, selections and idle screens go to the shared form-agent helper that Initialize
 * creates. Configuration reads device variables, writes only the ones that differ, downloads
 * listed files, and restarts the application or reboots the device when something changed. Card
 * data that comes back as TLV is sorted into clear or encrypted card objects according to its tag
 * values.
 */
namespace TriPos.PinPads.VeriFone
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Commands;
    using TriPos.PinPads.Commands.Reset;
    using TriPos.PinPads.Common;
    using TriPos.PinPads.Configuration;
    using TriPos.PinPads.Display;
    using TriPos.PinPads.Exceptions;
    using TriPos.PinPads.Transport;
    using TriPos.PinPads.VeriFone.Requests.FormAgent;
    using TriPos.PinPads.VeriFone.Responses.FormAgent;
    using TriPos.PinPads.VeriFone.Responses.Xpi;
    using TriPos.PinPads.VeriFone.Requests.Xpi;
    using TriPos.PinPads.WriteFile;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Models;
    using TriPos.Shared.Utilities;

    /// <summary>
    /// The VeriFone Form Agent XPI Pin Pad.
    /// </summary>
    public class VeriFoneFormAgentXpiPinPad : VeriFoneXpiPinPad
    {
        #region Constants

        /// <summary>
        /// Tag under which the device returns the encrypted card payload. Every encrypted builder
        /// below hex-encodes its value, and GetEncryptedCardDataFromTags throws when it is missing.
        /// </summary>
        private const TriPos.Shared.Common.EmvTag E07EncryptedCardDataTag = (TriPos.Shared.Common.EmvTag)0xDF9020;
        /// <summary>
        /// Tag holding the key serial number that goes with the encrypted payload. It must be
        /// present together with E07EncryptedCardDataTag before any encrypted object is built.
        /// </summary>
        private const TriPos.Shared.Common.EmvTag E07EncryptedKsnTag = (TriPos.Shared.Common.EmvTag)0xDF9021;

        /// <summary>
        /// Values compared with the number read from the EmvTag.Type tag. They choose the swiped,
        /// EMV or keyed branch in both the encrypted path and the clear path, and any other value
        /// throws a PinPadException.
        /// </summary>
        private const ushort E07DataTypeSwiped = 0x01;
        private const ushort E07DataTypeEmv = 0x02;
        private const ushort E07DataTypeKeyed = 0x03;
        /// <summary>
        /// Name matched against download list entries. It is excluded from download when no
        /// preferred AID file was built; otherwise ShouldFilesFromListBeDownloaded approves it
        /// before any version check.
        /// </summary>
        private const string PreferredAidFileName = "PreferredAIDs.INI";

        /// <summary>
        /// The only EMV tags copied from a clear, not encrypted, EMV response into the card data's
        /// tags. Any other tag in that response is ignored by GetClearContactIccCardDataFromTags.
        /// </summary>
        private static readonly TriPos.Shared.Common.EmvTag[] E07PossibleClearEmvTags =
        {
            TriPos.Shared.Common.EmvTag.ApplicationExpirationDate,
            TriPos.Shared.Common.EmvTag.ApplicationPrimaryAccountNumber,
            TriPos.Shared.Common.EmvTag.Track1DiscretionaryData,
            TriPos.Shared.Common.EmvTag.Track2DiscretionaryData,
            TriPos.Shared.Common.EmvTag.Track2EquivalentData,
            TriPos.Shared.Common.EmvTag.ServiceCode
        };

        /// <summary>
        /// The package name for OS hotfix.
        /// </summary>
        private const string PackageOsHotfix = "z_os_30251000-D100";

        /// <summary>
        /// Configuration variable holding the daily reboot time as a TimeSpan string.
        /// GetCurrentRebootTimeAsync reads it and SetRebootTimeAsync writes it.
        /// </summary>
        private const string RebootTimeConfiguration = "*24hrreboot";

        #endregion

        #region Fields

        /// <summary>
        /// Shared form-agent helper. Initialize creates it, and the constructor body, configuration
        /// and every form-based prompt read it, so it must be non-null before any of them run.
        /// </summary>
        private VeriFoneFormAgentPinPadCommon formAgentCommon;
        private IRequestHandler requestHandler;
        /// <summary>
        /// Read only by DisplayTextAsync to choose the text format. It is set true around every XPI
        /// operation and set back to false in finally blocks and on reset.
        /// </summary>
        private bool xpiModeOn;
        private const short FormKeyboardInputOptionPasswordEntry = 0x20;
        /// <summary>
        /// Map of package name to version reported by the device, plus an added "OS" entry. It is
        /// replaced on every version query and read by FindFileInLoadedPackages when download
        /// decisions are made.
        /// </summary>
        private Dictionary<string, string> loadedPackages;
        /// <summary>
        /// Filled lazily by LoadInputFormats on the first keyboard input and reused after that.
        /// </summary>
        private Dictionary<TriPos.Shared.Common.InputFormatType, VeriFoneFormAgentXpiInputFormat> inputFormats;
        /// <summary>
        /// Replaced whenever the model becomes known, through the version query or
        /// SetCloudDefaultValues, so display calls use the latest model-specific form prefix.
        /// </summary>
        private IPinPadDisplay pinPadDisplay;
        private readonly VeriFoneFormAgentXpiPinPadClearDisplay clearDisplay;
        private readonly VeriFoneFormAgentConfiguration veriFoneFormAgentConfiguration;
        private VeriFoneFormAgentFileHelper veriFoneFormAgentFileHelper;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the pin pad type.
        /// </summary>
        public override TriPos.Shared.Common.PinPadType Type => TriPos.Shared.Common.PinPadType.VeriFoneFormAgentXpi;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="VeriFoneFormAgentXpiPinPad"/> class.
        /// </summary>
        /// <param name="transport">The pin pad transport.</param>
        public VeriFoneFormAgentXpiPinPad(IPinPadTransport transport)
            : base(transport)
        {
            // One request handler is shared by the display, configuration, file helper and EMV
            // timeout helpers, so they all send over the same transport.
            requestHandler = new RequestHandler(transport);
            // Default form number. It changes to 925 only if Model already reads MX925 here;
            // GetFormAgentVersionInformationAsync and SetCloudDefaultValues later rebuild the
            // display from the reported model.
            string emvDeviceForm = "915";
            if (this.Model != null && this.Model == "MX925")
            {
                emvDeviceForm = "925";
            }
            // Tells callers of the base class that this pad supports multiple AIDs.
            this.CanDoMultiAid = true;
            // Reads formAgentCommon.DeviceFormPrefix, so formAgentCommon must already exist. It is
            // created in Initialize, not in this constructor.
            pinPadDisplay = new VerifoneFormAgentXpiPinPadDisplay(this.Transport, this.PacketValidator, emvDeviceForm, this.requestHandler, this.formAgentCommon.DeviceFormPrefix);
            clearDisplay = new VeriFoneFormAgentXpiPinPadClearDisplay(transport, PacketValidator);
            this.veriFoneFormAgentConfiguration = new VeriFoneFormAgentConfiguration(this.requestHandler);
            this.veriFoneFormAgentFileHelper = new VeriFoneFormAgentFileHelper(this.requestHandler);
            // EMV configuration that ConfigureAsync passes to base.ConfigurationAsync. It shares
            // the display created above.
            this.emvConfiguration = new VeriFoneFormAgentXpiPinPadEmvConfig(transport, pinPadDisplay, PacketValidator, RequestHandler);
            // Reset command used by ResetAsync and as the default in SetRebootTimeAsync. It drives
            // the device through formAgentCommon.
            pinPadReset = new Commands.Reset.VerifoneFormAgentXpiPinPadReset(this.formAgentCommon);
        }

        /// <summary>
        /// Configures a specified pin pad.
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The beginning event args.</param>
        /// <returns>The configuration result data.</returns>
        public override async Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            // The idle screen is refreshed from the event on every call, whether or not the pad is
            // configured, so the else branch can compare the helper's stored image with the new
            // one.
            if (this.IdleScreen == null)
            {
                this.IdleScreen = new PinPadIdleScreenConfig();
            }
            this.IdleScreen.Message = configurationBeginningEventArgs.IdlePrompt;
            this.IdleScreen.Image = configurationBeginningEventArgs.IdleImage;

            // The first call runs the full setup; later calls only refresh the idle prompt and
            // image. The order matters: reset and clock, then form-agent variables, downloads,
            // encryption, XPI variables, EMV configuration, contactless variables that may reboot
            // the device, then idle screen and reboot time.
            if (!IsConfigured)
            {
                await ResetAsync();
                await SetClockAsync();

                // Form-agent variables written on every first-time configuration. The
                // OrderedDictionary keeps them in the order they are sent.
                var formAgentConfigurationOptions = new OrderedDictionary
                {
                    { "MBXTXTJ", "C" },
                    { "XDTXRESP", "1" },
                    { "*GUIENDMSG", "0" },
                    { "MSR_REQD_TRACKS", "000" },
                    { "*TCP_KEEPALIVE", "1" },
                    { "*TCP_KEEPIDLE", "60" },
                    { "*TCP_KEEPINTVL", "30" },
                    { "*TCP_KEEPCNT", "3" }
                };
                await this.veriFoneFormAgentConfiguration.SetConfigurationAsync(formAgentConfigurationOptions, this.RequestGuid);


                // Stays null when the preferred AID file was written to disk, so the file gets
                // downloaded. Otherwise its name is excluded from the download list.
                string[] excludeFiles = null;
                var preferredAidFileCreated = CreatePreferredAidFileOnDisk(configurationBeginningEventArgs);
                if (preferredAidFileCreated)
                {
                    Log.Debug("PreferredAid.ini got created on the disk", this.RequestGuid);
                }
                else // expecting reason are either don't have the file on the master list or told it don't want file to be created at runtime, so shouldn't be download from the application.
                {
                    excludeFiles = new [] { PreferredAidFileName };
                }

                // True whenever the filtered list is non-empty, even if every file was already
                // current. In that case the form-agent variables are written again after a
                // download pass that may have restarted or rebooted the device.
                bool preferredAidDownloaded = await DownloadFilesAsync(excludeFiles);
                if (preferredAidDownloaded)
                {
                    await veriFoneFormAgentConfiguration.SetConfigurationAsync(formAgentConfigurationOptions, this.RequestGuid);
                }
                await ClearDisplayAsync();
                Log.Debug("VerifoneFAXPI configuring Form Agent", this.RequestGuid);
                // Progress text is built with US separators. DisplayTextAsync turns them into
                // newlines while XPI mode is off.
                await this.DisplayTextAsync(string.Format("CONFIGURING FORM AGENT{0}{0}{0}PLEASE WAIT...", PinPadTransport.StringUs), -1);
                // True when the form-agent settings need an application restart. It is OR'd with
                // the encryption setup result, so a change in either causes one restart inside
                // SetupXpi.
                var restartFormAgent = await this.formAgentCommon.ConfigurationAsync(configurationBeginningEventArgs, this.RequestGuid);
                var cardDataEncryptionRestartRequired = await this.CardDataEncryptionInitializeAsync();
                restartFormAgent = cardDataEncryptionRestartRequired | restartFormAgent;

                // configure XPI
                Log.Debug("VerifoneFAXPI configuring XPI", this.RequestGuid);
                await this.DisplayTextAsync(string.Format("CONFIGURING{0}XPI{0}{0}PLEASE WAIT...", PinPadTransport.StringUs), -1);
                // Enters XPI mode and writes XPI variables. The application restarts when this
                // step or any earlier step changed something.
                await this.SetupXpi(configurationBeginningEventArgs, restartFormAgent).ConfigureAwait(false);

                // Runs the base XPI configuration with the EMV configuration built in the
                // constructor.
                await base.ConfigurationAsync(configurationBeginningEventArgs, this.emvConfiguration);

                // Leaves XPI mode before the contactless variable checks, so any text shown after
                // this uses form-agent formatting.
                await SetXpiModeAsync(false);

                // Each of these two checks reboots the device only when its variable differs from
                // the wanted value.
                await ConfigureDiscoverContactlessApplicationVersionNumber().ConfigureAwait(false);
                await ConfigureRefundTypeContactless().ConfigureAwait(false);

                // Waits 500 milliseconds before the idle screen is sent.
                await Task.Delay(500);

                await this.formAgentCommon.GotoIdleAsync(this.RequestGuid, this.IdleScreen);

                // Stored from the event for later card-removal handling.
                this.WaitForCardToBeRemoved = configurationBeginningEventArgs.WaitForCardToBeRemoved;

                // Set before the reboot-time and reader steps run. If those steps fail, the pad
                // still counts as configured, and later calls take the idle-only branch.
                this.IsConfigured = true;

                // May reset and reboot the device when the stored reboot time differs from the
                // event value.
                await SetRebootTimeAsync(configurationBeginningEventArgs.RebootTime, true);

                await this.ConfigureAdditionalReaderParamsAsync(configurationBeginningEventArgs).ConfigureAwait(false);

                await this.ConfigureAppendixSJCBSchemeAsync().ConfigureAwait(false);
            }
            else
            {
                // Only differences in idle prompt and idle image are acted on here. GotoIdleAsync
                // is sent once if either one changed.
                var configChanged = false;
                // the idle prompt will already be set
                if (this.formAgentCommon.IdlePrompt != configurationBeginningEventArgs.IdlePrompt)
                {
                    this.formAgentCommon.IdlePrompt = configurationBeginningEventArgs.IdlePrompt;
                    configChanged = true;
                }
                // IdleScreen.Image was just set from the event above, so this compares the
                // helper's image with the new one and stores the new one when they differ.
                if (this.formAgentCommon.IdleImage != this.IdleScreen.Image)
                {
                    await this.formAgentCommon.ValidateAndStoreCustomIdleImageAsync(this.IdleScreen.Image, RequestGuid);
                    configChanged = true;
                }
                if (configChanged)
                {
                    await this.formAgentCommon.GotoIdleAsync(this.RequestGuid, this.IdleScreen);
                }
            }
        }

        public override async Task SetRebootTimeAsync(TimeSpan rebootTime, bool waitForReboot = true)
        {
            // Passes a null reset, so the overload below falls back to this pad's own ResetAsync.
            await SetRebootTimeAsync(null, rebootTime, waitForReboot);
        }

        /// <summary>
        /// Reads the stored time and acts only when it differs from the requested one: it writes
        /// the new value, resets with the given reset or this pad's own, then reboots. Equal values
        /// leave the device untouched, so repeated configuration does not reboot it. Example:
        /// stored 02:00:00 and requested 03:00:00 give a write, a reset and a reboot.
        /// </summary>
        public override async Task SetRebootTimeAsync(IPinPadReset reset, TimeSpan rebootTime, bool waitForReboot = true)
        {
            Log.Debug("Setting the 24 hr reboot time.", this.RequestGuid);
            TimeSpan currentRebootTime = await this.GetCurrentRebootTimeAsync();
            Log.Info($"VerifoneXPI setting *24hrreboot: {rebootTime.ToString()}", this.RequestGuid); 

            if (rebootTime != currentRebootTime)
            {
                Log.Debug($"VerifoneXPI setting *24hrreboot", this.RequestGuid); 

                // TimeSpan.ToString gives the constant format, such as 03:00:00, which
                // GetCurrentRebootTimeAsync parses back for the next comparison.
                await SetConfigurationAsync(VeriFoneFormAgentXpiPinPad.RebootTimeConfiguration, rebootTime.ToString());
                if (reset != null)
                {
                    await reset.ResetAsync(this.RequestGuid);
                }
                else
                {
                    await ResetAsync();
                }

                // The reset always comes before the reboot, and waitForReboot is passed through to
                // RebootAsync unchanged.
                await RebootAsync(waitForReboot);

                Log.Debug("VerifoneXPI waiting for reboot because of 24 hour reboot time change.", this.RequestGuid);

            }
            else
            {
                Log.Debug("No changes to 24 hour reboot time. Device will not reboot.", this.RequestGuid);
            }
        }


        public override async Task<TimeSpan> GetRebootTimeAsync()
        {
            var currentRebootTime = await this.GetCurrentRebootTimeAsync().ConfigureAwait(false);

            // Treats the stored value as a UTC time of day. It is added to today's midnight with
            // Unspecified kind, and ToLocalTime treats Unspecified as UTC. Example: stored 08:00
            // on a machine at UTC-5 returns 03:00, daylight saving aside.
            DateTime localTime = DateTime.Now;
            DateTime gmtTime = DateTime.SpecifyKind(localTime.Date, DateTimeKind.Unspecified);
            gmtTime = gmtTime.AddTicks(currentRebootTime.Ticks);
            localTime = gmtTime.ToLocalTime();

            return localTime.TimeOfDay;
        }

        /// <summary>
        /// A missing or unparsable value gives TimeSpan.Zero. Null becomes an empty string, which
        /// TimeSpan.Parse rejects with FormatException. Zero then differs from any non-zero
        /// requested time in SetRebootTimeAsync, which triggers a write.
        /// </summary>
        protected async Task<TimeSpan> GetCurrentRebootTimeAsync()
        {
            var rebootTimeString = await GetConfigurationAsync(RebootTimeConfiguration);
            try
            {
                return TimeSpan.Parse(rebootTimeString ?? string.Empty);
            }
            catch (FormatException)
            {
                return new TimeSpan();
            }
        }

        /// <summary>
        /// Sets up the XPI.
        /// </summary>
        /// <param name="configurationBeginningEventArgs">The configuration event arguments.</param>
        /// <param name="restartFormAgent">if set to <c>true</c> [restart form agent].</param>
        /// <returns>The awaitable task.</returns>
        private async Task SetupXpi(ConfigurationEvent configurationBeginningEventArgs, bool restartFormAgent)
        {
            // XPI mode is set before XPI variables are read or written. The flag only changes how
            // DisplayTextAsync formats text.
            await SetXpiModeAsync(true);
            var configurationChanged = await SetupXpiAsync();
            // A true value from earlier configuration steps forces a restart even when no XPI
            // variable changed.
            restartFormAgent = configurationChanged || restartFormAgent;

            if (restartFormAgent)
            {
                // The application restarts in form-agent mode. Afterwards XPI mode and the
                // progress text are restored, so configuration continues from the same state.
                await SetXpiModeAsync(false);
                Log.Debug("VerifoneFAXPI restarting application because of configuration change", this.RequestGuid);
                await this.formAgentCommon.RestartApplicationAsync(true, configurationBeginningEventArgs.UnitTest, this.RequestGuid);
                await SetXpiModeAsync(true);
                await this.DisplayTextAsync(string.Format("CONFIGURING{0}XPI{0}{0}PLEASE WAIT...", PinPadTransport.StringUs), -1);
            }
        }

        /// <summary>
        /// Loads the XPI with the desired configuration.
        /// </summary>
        /// <returns>The configuration result data.</returns>
        private async Task<bool> SetupXpiAsync()
        {
            // These names must match the keys of xpiDesiredConfiguration below. A wanted key left
            // out of this read list would be treated as changed on every run.
            var configurationVariableNames = new[]
            {
                "display_swipe_prompt",
                "s00x_switch_screen_off",
                "vtswitch_in_showform",
                "emv_additionalerror_info",
                "emv_supported_lang",
                "insert_multilingualprompt",
                "emv_pin_timeout",
                "pinto",
                "i02timer",
                "swipe_retries",
                "tap_retries",
                "insert_retries"
            };

            Log.Debug("VerifoneFAXPI reading current XPI configuration", this.RequestGuid);
            var xpiCurrentConfiguration = await this.GetConfigurationAsync(configurationVariableNames);
            var xpiDesiredConfiguration = new OrderedDictionary
            {
                { "display_swipe_prompt", "1" },
                { "s00x_switch_screen_off", "on" },
                { "vtswitch_in_showform", "0" },
                { "emv_additionalerror_info", "2" },
                { "emv_supported_lang", "en" },
                { "insert_multilingualprompt", "0" },
                { "emv_pin_timeout", "60" },
                { "pinto", "64" },
                { "i02timer", "58" },
                { "swipe_retries", "0" },
                { "tap_retries", "0" },
                { "insert_retries", "0" }
            };

            // build a list of only those variables needing changed
            var xpiVariablesToChange = new OrderedDictionary();
            foreach (var entry in xpiDesiredConfiguration.Keys)
            {
                // A variable missing from the reply gets a placeholder that never equals a wanted
                // value, so it gets written. Example: current pinto "30" and wanted "64" means it
                // is added; current "64" means it is skipped.
                string currentValue = xpiCurrentConfiguration.Contains(entry) ? xpiCurrentConfiguration[entry] as string : "NOT IN GET CONFIGURATION VALUES";
                string newValue = xpiDesiredConfiguration[entry] as string;
                if (currentValue != newValue)
                {
                    xpiVariablesToChange.Add(entry, xpiDesiredConfiguration[entry]);
                }
            }

            // If nothing to do, exit
            if (xpiVariablesToChange.Count == 0)
            {
                // False means nothing was written, so this step asks for no restart.
                return false;
            }

            Log.Debug("VerifoneFAXPI setting XPI configuration", this.RequestGuid);
            // One request carries every changed variable. A failed reply throws from
            // SetConfigurationAsync and aborts configuration.
            await this.SetConfigurationAsync(xpiVariablesToChange);

            return true;
        }

        /// <summary>
        /// Gets the EMV transaction results.
        /// </summary>
        /// <returns>The awaitable task.</returns>
        public override async Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(ContinueEmvTransactionBeginningEventArgs continueEmvTransactionBeginningEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            // A null argument defaults to Continue.
            continueEmvTransactionBeginningEventArgs = continueEmvTransactionBeginningEventArgs ?? new ContinueEmvTransactionBeginningEventArgs(BeginningEventAction.Continue);

            await SetXpiModeAsync(true);
            ContinueEmvTransactionData returnValue;
            try
            {
                returnValue = await base.ContinueEmvTransactionAsync(continueEmvTransactionBeginningEventArgs, getSignatureEntryBeginningEventArgs);
                // Here a signature is captured only for offline approvals, judged from the
                // returned tags. Other outcomes leave signature handling to
                // FinalizeTransactionAsync.
                if (EmvUtility.CheckOfflineResult(returnValue.Tags) == OfflineProcessingResult.ApprovedOffline)
                {
                    await this.ContinueEmvTransactionSignatureEntry(returnValue, getSignatureEntryBeginningEventArgs);
                }
            }
            finally
            {
                // The finally block clears XPI mode even when the base call or the signature
                // capture throws.
                await SetXpiModeAsync(false);
            }

            return returnValue;
        }

        private async Task ContinueEmvTransactionSignatureEntry(ContinueEmvTransactionData continueEmvTransactionData, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            bool onlinePinPerformed;
            // Only the Signature bit of the returned CVM flags decides whether capture runs; other
            // methods skip it.
            var cvmPerformed = EmvUtility.GetCvmPerformed(continueEmvTransactionData.Tags, out onlinePinPerformed);
            if ((cvmPerformed & CvmPerformed.Signature) == CvmPerformed.Signature)
            {
                // Null arguments default to Skip, so with no caller arguments the helper is asked
                // to skip capture.
                getSignatureEntryBeginningEventArgs = getSignatureEntryBeginningEventArgs ??
                                                      new GetSignatureEntryBeginningEventArgs(
                                                          BeginningEventAction.Skip);

                try
                {
                    continueEmvTransactionData.Signature = await this.formAgentCommon.GetSignatureEntryAsync(getSignatureEntryBeginningEventArgs, this.RequestGuid);

                    // The status is set only when a signature came back; otherwise it keeps its
                    // earlier value.
                    if (continueEmvTransactionData.Signature != null)
                    {
                        continueEmvTransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;
                    }

                    // The form agent signature situation is different; it will not be asked after transaction is approved
                    await this.ClearDisplayAsync();
                }
                catch (PinPadException ex)
                {
                    // A cardholder cancel is recorded in the status instead of failing the
                    // transaction. Any other PinPadException propagates to the caller.
                    if (ex.Status == TransactionFlowStatus.Cancelled)
                    {
                        continueEmvTransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                        Log.Debug("Cardholder cancelled getting the signature", this.RequestGuid);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Creates a file on the device.
        /// </summary>
        /// <param name="filePutBeginningEventArgs">The event arguments for the beginning of the file write.</param>
        /// <returns>The event arguments for the end of the file write.</returns>
        public override Task FilePutAsync(FilePutBeginningEventArgs filePutBeginningEventArgs)
        {
            // Null defaults to Continue, so the file write goes ahead.
            filePutBeginningEventArgs = filePutBeginningEventArgs ??
                new FilePutBeginningEventArgs(BeginningEventAction.Continue);

            return this.veriFoneFormAgentFileHelper.FilePut(filePutBeginningEventArgs, this.RequestGuid);
        }

        /// <summary>
        /// Finalizes the transaction.
        /// </summary>
        /// <returns>The awaitable task.</returns>
        public override async Task<FinalizedTransactionData> FinalizeTransactionAsync(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            FinalizedTransactionData returnValue = null;

            finalizeTransactionEventArgs = finalizeTransactionEventArgs ??
                new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Continue);

            // Only contact chip transactions run the XPI finalize. Other entry methods go straight
            // to the form-agent finalize with returnValue still null.
            if (finalizeTransactionEventArgs.CardDataEntryMethod == CardDataEntryMethods.ContactIcc)
            {
                // EMV finalize
                await this.SetXpiModeAsync(true);
                try
                {
                    returnValue = await base.FinalizeTransactionAsync(finalizeTransactionEventArgs, getSignatureEntryBeginningEventArgs);

                    OfflineProcessingResult offlineProcessingResult = EmvUtility.CheckOfflineResult(returnValue.Tags);
                    // && binds tighter than ||, so Approved becomes ((Approved or chip refund) and
                    // approved offline) or offline transaction. Example: Approved true, a sale,
                    // tags not ApprovedOffline, not offline gives false, which then selects Skip
                    // signature arguments below.
                    finalizeTransactionEventArgs.Approved = (finalizeTransactionEventArgs.Approved || finalizeTransactionEventArgs.TransactionType == TransactionType.ChipRefund) &&
                                                            offlineProcessingResult == OfflineProcessingResult.ApprovedOffline || finalizeTransactionEventArgs.IsOfflineTransaction;
                }
                catch (Exception ex)
                {
                    // Every failure, PinPadException included, is logged and replaced with a
                    // generic PinPadException; the original exception appears only in the log.
                    Log.Error("Error finalizing transaction with XPI", ex, this.RequestGuid);
                    throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with XPI");
                }
                finally
                {
                    await this.SetXpiModeAsync(false);
                }
            }

            // Online chip transactions have their prompt removed before the form-agent finalize;
            // offline chip transactions keep it.
            if (finalizeTransactionEventArgs.CardDataEntryMethod == CardDataEntryMethods.ContactIcc
                && !finalizeTransactionEventArgs.IsOfflineTransaction)
            {
                finalizeTransactionEventArgs.Prompt = null;
            }

            // Form-agent signature capture uses the caller's arguments only when the transaction
            // is approved and a signature is requested. Otherwise a new Skip arguments object is
            // used.
            GetSignatureEntryBeginningEventArgs formAgentSignatureEntryBeginningEventArgs =
                finalizeTransactionEventArgs.Approved && finalizeTransactionEventArgs.GetSignature
                    ? getSignatureEntryBeginningEventArgs
                    : new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Skip);

            // When a signature is requested, GotoIdle is turned off on whichever arguments were
            // chosen above.
            if (finalizeTransactionEventArgs.GetSignature == true)
            {
                formAgentSignatureEntryBeginningEventArgs.GotoIdle = false;
            }

            // Runs for every entry method. Its result supplies the signature fields and, for
            // non-chip transactions, the whole return value.
            FinalizedTransactionData formAgentReturnValue = await this.formAgentCommon.FinalizeTransactionAsync(finalizeTransactionEventArgs, formAgentSignatureEntryBeginningEventArgs, this.RequestGuid, this.IdleScreen);

            // The form agent signature situation is different; it will not be asked after transaction is approved
            if (finalizeTransactionEventArgs.CardDataEntryMethod == CardDataEntryMethods.ContactIcc
                && finalizeTransactionEventArgs.Approved == true &&
                finalizeTransactionEventArgs.GetSignature)
            {
                await this.ClearDisplayAsync();
            }

            // The base result is kept when there is one, but the signature data always comes from
            // the form-agent result.
            if (returnValue == null)
            {
                returnValue = formAgentReturnValue;
            }

            returnValue.Signature = formAgentReturnValue.Signature;
            returnValue.SignatureStatusCodeDto = formAgentReturnValue.SignatureStatusCodeDto;

            return returnValue;
        }

        /// <summary>
        /// Gets the card data from the pin pad.
        /// </summary>
        /// <param name="getCardEntryBeginningEventArgs">The beginning event arguments.</param>
        /// <returns>The card data.</returns>
        public override async Task<CardData> GetCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            // The device timeout is updated only for a positive value that differs from the cached
            // one. This happens before the Action check, so even a Skip request can change it.
            // Example: cached 30 and requested 45 sets the EMV timeout to 45 and caches 45.
            if (getCardEntryBeginningEventArgs != null && getCardEntryBeginningEventArgs.UserInputTimeout > 0)
            {
                if (UserInputTimeout != getCardEntryBeginningEventArgs.UserInputTimeout)
                {
                    await new VerifoneXpiPinPadEmvTimeoutsConfig(requestHandler).SetEmvUserActionTimeoutAsync(getCardEntryBeginningEventArgs.UserInputTimeout, this.RequestGuid);
                }
                UserInputTimeout = getCardEntryBeginningEventArgs.UserInputTimeout;
            }
            CardData cardData = null;

            // Null means Skip, which returns null without touching the reader.
            getCardEntryBeginningEventArgs = getCardEntryBeginningEventArgs ?? new GetCardEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getCardEntryBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return null;
            }
            try
            {
                // Inside the try block, so the finally block restores form-agent mode even if the
                // read fails.
                await this.SetXpiModeAsync(true);
                cardData = await base.GetCardEntryAsync(getCardEntryBeginningEventArgs);
            }
            finally
            {
                await this.SetXpiModeAsync(false);
            }

            return cardData;
        }

        /// <summary>
        /// Cashback, payment-type and similar prompts go straight to the form-agent helper, with no
        /// change to XPI mode.
        /// </summary>
        public override Task<bool> GetWantCashbackAsync(GetWantCashbackBeginningEventArgs getWantCashbackBeginningEventArgs)
        {
            return this.formAgentCommon.GetWantCashback(getWantCashbackBeginningEventArgs, this.RequestGuid);
        }

        public override Task<decimal> GetCashbackEntryAsync(GetCashbackEntryBeginningEventArgs getCashbackEntryBeginningEventArgs)
        {
            return this.formAgentCommon.GetCashbackEntry(getCashbackEntryBeginningEventArgs, this.RequestGuid);
        }

        public override Task<decimal> GetCashbackSelectionAsync(GetCashbackSelectionBeginningEventArgs getCashbackSelectionBeginningEventArgs)
        {
            return this.formAgentCommon.GetCashbackSelection(getCashbackSelectionBeginningEventArgs, this.RequestGuid);
        }

        public override Task<PaymentType> GetPaymentTypeSelectionAsync(GetPaymentTypeSelectionBeginningEventArgs getPaymentTypeSelectionBeginningEventArgs)
        {
            return this.formAgentCommon.GetPaymentTypeSelection(getPaymentTypeSelectionBeginningEventArgs, this.RequestGuid);
        }

        public override async Task<PinData> GetPinEntryAsync(GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs)
        {
            try
            {
                // PIN entry runs in XPI mode, which the finally block clears again whether the
                // base call returns or throws.
                await this.SetXpiModeAsync(true);
                return await base.GetPinEntryAsync(getPinEntryBeginningEventArgs);
            }
            finally
            {
                await this.SetXpiModeAsync(false);
            }
        }

        /// <summary>
        /// Gets the zip code entry.
        /// </summary>
        /// <param name="getPostalCodeEntryBeginningEventArgs">The event arguments for the beginning of the request.</param>
        /// <returns>The requested zip code string.</returns>
        public override Task<string> GetPostalCodeEntryAsync(GetPostalCodeEntryBeginningEventArgs getPostalCodeEntryBeginningEventArgs)
        {
            return this.formAgentCommon.GetPostalCodeEntryAsync(getPostalCodeEntryBeginningEventArgs, this.RequestGuid);
        }

        /// <summary>
        /// Gets a selection from the pin pad.
        /// </summary>
        /// <param name="getSelectionBeginningEventArgs">The event arguments.</param>
        /// <returns>The selection index.</returns>
        public override async Task<int> GetSelectionAsync(GetSelectionBeginningEventArgs getSelectionBeginningEventArgs)
        {
            // Returned as -1 when the action is not Continue; null arguments count as Skip.
            int choice = -1;
            getSelectionBeginningEventArgs = getSelectionBeginningEventArgs ?? new GetSelectionBeginningEventArgs(BeginningEventAction.Skip);
            // TrimSelectionList is called with a limit of six before the empty check, so the check
            // sees the trimmed list.
            getSelectionBeginningEventArgs.Selections = TrimSelectionList(getSelectionBeginningEventArgs.Selections, 6);

            if (getSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (getSelectionBeginningEventArgs.Selections == null || getSelectionBeginningEventArgs.Selections.Length == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"Selections null or empty.");
                }

                string prompt = getSelectionBeginningEventArgs.Prompt;
                // The result is whatever index the form-agent helper reports for the chosen entry.
                choice = await this.formAgentCommon.GetChoiceAsync(prompt, getSelectionBeginningEventArgs.Selections, this.RequestGuid);
            }

            return choice;
        }
        /// <summary>
        /// Gets a selection from the pin pad using a text from payment provider,
        /// This is use for partial payment where payment provider returns a delimitated string
        /// </summary>
        /// <param name="request">The selection text request.</param>
        /// <returns>The selection index.</returns>
        public override async Task<int> GetSelectionTextAsync(GetSelectionTextRequestDto request)
        {

            // An empty SplitOptions array throws before any device call.
            if (request.SplitOptions.Length == 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"Selections null or empty.");
            }

            var choice = await this.formAgentCommon.GetChoiceTextAsync(request, this.RequestGuid);

            return choice;
        }

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        /// <returns>The serial number.</returns>
        public override string GetSerialNumber()
        {
            // Blocks on the async version query. That same call also refreshes loadedPackages, the
            // model type, the form prefix and possibly the display.
            FormAgentVersionInformation formAgentVersionInformation = GetFormAgentVersionInformationAsync().GetAwaiter().GetResult();
            return formAgentVersionInformation.SerialNumber;
        }

        /// <summary>
        /// Gets the signature captured on the pin pad.
        /// </summary>
        /// <param name="getSignatureEntryBeginningEventArgs">The event arguments for the beginning of the request.</param>>
        /// <returns>The captured signature in PNG format, encoded to Base64.</returns>
        public override Task<SignatureData> GetSignatureEntryAsync(GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            return this.formAgentCommon.GetSignatureEntryAsync(getSignatureEntryBeginningEventArgs, this.RequestGuid);
        }

        /// <summary>
        /// Gets the tip entry.
        /// </summary>
        /// <param name="getTipEntryBeginningEventArgs">The event arguments for the beginning of the request.</param>
        /// <returns>The requested tip amount.</returns>
        public override Task<decimal> GetTipEntryAsync(GetTipEntryBeginningEventArgs getTipEntryBeginningEventArgs)
        {
            return this.formAgentCommon.GetTipEntryAsync(getTipEntryBeginningEventArgs, this.RequestGuid);
        }

        /// <summary>
        /// Gets the tip selection.
        /// </summary>
        /// <param name="getTipSelectionBeginningEventArgs">The event arguments for the beginning of the selection request.</param>
        /// <returns>The requested tip amount.</returns>
        public override async Task<decimal> GetTipSelectionAsync(GetTipSelectionBeginningEventArgs getTipSelectionBeginningEventArgs)
        {
            var maxTipSelections = 6;
            // Works out to 5: one of the six slots is kept for the none/zero option the helper
            // appends.
            maxTipSelections = maxTipSelections -= 1; //reserving on tip selection value to append to option for NONE/ZERO

            getTipSelectionBeginningEventArgs = getTipSelectionBeginningEventArgs ?? new GetTipSelectionBeginningEventArgs(BeginningEventAction.Skip);

            // Called with the limit of five before the form-agent request. Null arguments were
            // turned into Skip just above.
            TrimTipSelections(getTipSelectionBeginningEventArgs, maxTipSelections);

            return await this.formAgentCommon.GetTipSelectionAsync(getTipSelectionBeginningEventArgs, this.RequestGuid);
        }

        /// <summary>
        /// Gets the confirmation of the total amount.
        /// </summary>
        /// <param name="getTotalConfirmationBeginningEventArgs">The event arguments for the beginning of the request.</param>
        /// <returns>The affirmation response.</returns>
        public override async Task<bool> GetTotalConfirmationAsync(GetTotalConfirmationBeginningEventArgs getTotalConfirmationBeginningEventArgs)
        {
            return await this.formAgentCommon.GetTotalConfirmationAsync(getTotalConfirmationBeginningEventArgs, this.RequestGuid);
        }

        /// <summary>
        /// Gets the affirmation response to the specified prompt.
        /// </summary>
        /// <param name="getDCCConfirmationBeginningEventArgs">The event arguments.</param>
        /// <returns>The yes/no result.</returns>
        public override async Task<int> GetDCCConfirmationAsync(GetDCCConfirmationBeginningEventArgs getDCCConfirmationBeginningEventArgs)
        {
            // Completes with 0 without any device call.
            return await Task.FromResult(0); // Return 0 as a temporary default
        }

        /// <summary>
        /// Gets the affirmation response to the specified prompt.
        /// </summary>
        /// <param name="getYesNoBeginningEventArgs">The event arguments.</param>
        /// <returns>The yes/no result.</returns>
        public override async Task<bool> GetYesNoAsync(GetYesNoBeginningEventArgs getYesNoBeginningEventArgs)
        {
            // Null arguments mean Skip, which answers false without prompting.
            getYesNoBeginningEventArgs = getYesNoBeginningEventArgs ?? new GetYesNoBeginningEventArgs(BeginningEventAction.Skip);

            if (getYesNoBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return false;
            }

            // Both prompt lines are joined with a newline. A null Prompt2 leaves a trailing
            // newline, e.g. "Continue?" becomes "Continue?\n".
            string prompt = getYesNoBeginningEventArgs.Prompt + "\n" + getYesNoBeginningEventArgs.Prompt2;

            return await this.formAgentCommon.GetYesNoAsync(prompt, this.RequestGuid);
        }

        public override Task<bool> GetYesNoTextAsync(YesNoTextRequestDto request)
        {
            return this.formAgentCommon.GetYesNoTextAsync(request, this.RequestGuid);
        }

        public override async Task<SignatureData> GetContractSignatureAsync(RequestContractSignatureDto request, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            // Unlike most prompts here, null arguments default to Continue, so a contract
            // signature is requested.
            getSignatureEntryBeginningEventArgs = getSignatureEntryBeginningEventArgs ?? new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Continue);

            if (getSignatureEntryBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return null;
            }

            return await this.formAgentCommon.GetContractSignatureAsync(request, getSignatureEntryBeginningEventArgs, RequestGuid);
        }

        /// <summary>
        /// Resets the pin pad.
        /// </summary>
        /// <returns>The awaitable task.</returns>
        public override async Task ResetAsync()
        {
            await pinPadReset.ResetAsync(this.RequestGuid, this.IdleScreen);
            // A reset leaves the device out of XPI mode, so the flag is cleared to match.
            this.xpiModeOn = false;
        }

        public void SetCloudDefaultValues(string model, string emvKernelVersion)
        {
            // Runs only in the cloud environment. MX915 and MX925 set their form number and type;
            // any other model falls back to form 915 and leaves the type unchanged. Example: MX925
            // gives the prefix "925_FA_".
            if (EnvironmentUtility.IsCloud())
            {
                string emvDeviceForm;
                if (model == "MX915")
                {
                    emvDeviceForm = "915";
                    formAgentCommon.Type = MxType.Mx915;
                }
                else if (model == "MX925")
                {
                    emvDeviceForm = "925";
                    formAgentCommon.Type = MxType.Mx925;
                }
                else
                {
                    emvDeviceForm = "915";
                }
                EmvKernelVersion = emvKernelVersion;
                formAgentCommon.DeviceFormPrefix = emvDeviceForm + "_FA_";
                // The display is rebuilt so it uses the prefix just set.
                pinPadDisplay = new VerifoneFormAgentXpiPinPadDisplay(this.Transport, this.PacketValidator, emvDeviceForm, this.requestHandler, this.formAgentCommon.DeviceFormPrefix);
            }
        }

        /// <summary>
        /// Refresh idle screen when connection is checked daily
        /// </summary>
        /// <returns></returns>
        public override async Task RefreshIdleScreenAsync()
        {
            // The helper receives the current idle screen before the base refresh runs.
            this.formAgentCommon.SetIdleScreen(this.IdleScreen, this.RequestGuid);

            await base.RefreshIdleScreenAsync();
        }

        /// <summary>
        /// Sets the device to idle mode.
        /// </summary>
        /// <param name="waitBeginningEventArgs">The event arguments to wait.</param>
        /// <returns>The awaitable task.</returns>
        public override async Task WaitAsync(TriPos.PinPads.BeginningEvents.WaitBeginningEventArgs waitBeginningEventArgs)
        {
            await this.formAgentCommon.WaitAsync(waitBeginningEventArgs, this.RequestGuid);
        }

        public override async Task DisableFormAsync()
        {
            var request = new EnableFormRequest
            {
                EnableForm = false,
            };
            // Sent without a typed response, so no success check is made here.
            await this.requestHandler.SendRequestAsync(request);
        }

        /// <summary>
        /// Gets the encrypted card data tags.
        /// </summary>
        /// <param name="data">The encrypted card data.</param>
        /// <returns>The Tlv collection of encrypted card data tags.</returns>
        protected override TlvCollection GetEncryptedCardDataTags(byte[] data)
        {
            // The whole payload is parsed as TLV. No decryption happens here.
            var tags = TlvUtility.ParseTlvData(data);

            return tags;
        }

        /// <summary>
        /// Gets the card data from the tags.
        /// </summary>
        /// <param name="tags">The tags.</param>
        /// <param name="cardData">The card data.</param>
        /// <returns>The encrypted card data.</returns>
        protected override CardData GetEncryptedCardDataFromTags(TlvCollection tags, CardData cardData)
        {
            // Order of checks: the payment type must exist. Then the BIN match decides: "99"
            // returns the incoming card data unchanged, and any value other than "FF" returns
            // clear data. "FF" or a missing BIN tag continues to the encryption checks, which
            // require module "05" and both E07 tags before the payment type picks a builder.
            if (!tags.ContainsKey(EmvTag.Type))
            {
                throw new PinPadException(
                    PinPadErrorCode.Error,
                    "VerifoneFormAgentXpi encrypted card data missing encrypted payment type");
            }

            // Read from offset 0 and compared with the E07DataType constants in both the clear and
            // the encrypted switch.
            var encryptedPaymentType = tags[EmvTag.Type].ToUInt16(0, true);

            if (!tags.ContainsKey(EmvTag.BinRangeModuleId))
            {
                // A missing BIN tag only logs a warning; the data is then handled as encrypted.
                Log.Warn($"VerifoneFormAgentXpi encrypted card data response does not contain card type", this.RequestGuid);
            }
            else
            {
                var binMatchId = tags[EmvTag.BinRangeModuleId].ToAsciiString();
                Log.Info($"VerifoneFormAgentXpi encrypted card data response has BIN match ID {binMatchId}", this.RequestGuid);

                if (binMatchId == "99")
                {
                    // pinpad readers that use non-ISO by default return 99 for the BinRangeModuleId.
                    Log.Info($"VerifoneFormAgentXpi encrypted card data identified as non-ISO", RequestGuid);
                    return cardData;
                }
                else if (binMatchId != "FF")
                {
                    Log.Info($"VerifoneFormAgentXpi encrypted card data identified as not encrypted", this.RequestGuid);
                    return GetClearCardDataFromTags(tags, encryptedPaymentType, cardData);
                }
            }

            if (!tags.ContainsKey(EmvTag.EncryptionModuleId))
            {
                throw new PinPadException(
                    PinPadErrorCode.Error,
                    "VerifoneFormAgentXpi encrypted card data missing encryption module");
            }

            var encryptedModuleId = tags[EmvTag.EncryptionModuleId].ToAsciiString();

            if (encryptedModuleId != "05")
            {
                throw new PinPadException(
                    PinPadErrorCode.Error,
                    $"VerifoneFormAgentXpi encrypted card data invalid encryption module m={encryptedModuleId}");
            }

            // The payload and its KSN tag must both be present, because every builder below
            // indexes both without checking.
            if (!tags.ContainsKey(E07EncryptedCardDataTag))
            {
                throw new PinPadException(
                    PinPadErrorCode.Error,
                    "VerifoneFormAgentXpi encrypted card data missing encrypted card data");
            }

            if (!tags.ContainsKey(E07EncryptedKsnTag))
            {
                throw new PinPadException(
                    PinPadErrorCode.Error,
                    "VerifoneFormAgentXpi encrypted card data missing encrypted card data KSN");
            }

            // Contactless results are recognised from the runtime type of cardData. The casts in
            // the other branches throw InvalidCastException when cardData has a different type,
            // for example keyed data arriving with the swiped value.
            switch (encryptedPaymentType)
            {
                case E07DataTypeSwiped:
                    if (cardData is ContactlessMagneticStripeCardData)
                    {
                        return this.GetEncryptedContactlessMagneticStripeCardDataFromTags(tags, (ContactlessMagneticStripeCardData)cardData);
                    }
                    return this.GetEncryptedSwipedCardDataFromTags(tags, (SwipedCardData)cardData);

                case E07DataTypeEmv:
                    if (cardData is ContactlessIccCardData)
                    {
                        return this.GetEncryptedContactlessIccCardDataFromTags(tags, (ContactlessIccCardData)cardData);
                    }

                    return this.GetEncryptedContactIccCardDataFromTags(tags, (ContactIccCardData)cardData);

                case E07DataTypeKeyed:
                    return this.GetEncryptedKeyedCardDataFromTags(tags, (KeyedCardData)cardData);

                default:
                    throw new PinPadException(
                        PinPadErrorCode.Error,
                        $"VerifoneFormAgentXpi encrypted card data invalid encrypted payment type t={encryptedPaymentType}");
            }
        }

        /// <summary>
        /// Gets the swiped card data that is encrypted.
        /// </summary>
        /// <param name="tags">The TLV tags.</param>
        /// <param name="swipedCardData">The clear swiped card data.</param>
        /// <returns>The encrypted swiped card data.</returns>
        protected override EncryptedSwipedCardData GetEncryptedSwipedCardDataFromTags(
            TlvCollection tags,
            SwipedCardData swipedCardData)
        {
            // The masked tracks come from the clear card data; only the encrypted payload and KSN
            // come from the tags.
            var encryptedSwipedData = new EncryptedSwipedCardData
            {
                // E07 tells you Track1 and Track2 passed encrypted in the same tag
                Encryption = CardDataEncryption.Ksn3Des,
                EncryptedTrack1 = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedTrack1Ksn = tags[E07EncryptedKsnTag].ToHexString(),
                EncryptedTrack2 = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedTrack2Ksn = tags[E07EncryptedKsnTag].ToHexString(),
                MaskedTrack1 = swipedCardData.Track1,
                MaskedTrack2 = swipedCardData.Track2
            };

            return encryptedSwipedData;
        }

        /// <summary>
        /// Gets the swiped card data that is encrypted.
        /// </summary>
        /// <param name="tags">The TLV tags.</param>
        /// <param name="swipedCardData">The clear swiped card data.</param>
        /// <returns>The encrypted swiped card data.</returns>
        protected override EncryptedContactlessMagneticStripeCardData GetEncryptedContactlessMagneticStripeCardDataFromTags(
            TlvCollection tags,
            ContactlessMagneticStripeCardData swipedCardData)
        {
            // Same mapping as the swiped builder, used for contactless magnetic-stripe reads.
            var encryptedSwipedData = new EncryptedContactlessMagneticStripeCardData()
            {
                // E07 tells you Track1 and Track2 passed encrypted in the same tag
                Encryption = CardDataEncryption.Ksn3Des,
                EncryptedTrack1 = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedTrack1Ksn = tags[E07EncryptedKsnTag].ToHexString(),
                EncryptedTrack2 = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedTrack2Ksn = tags[E07EncryptedKsnTag].ToHexString(),
                MaskedTrack1 = swipedCardData.Track1,
                MaskedTrack2 = swipedCardData.Track2
            };

            return encryptedSwipedData;
        }

        /// <summary>
        /// Gets the contact EMV card data that is encrypted.
        /// </summary>
        /// <param name="tags">The TLV tags.</param>
        /// <param name="contactIccCardData">The clear contact EMV card data.</param>
        /// <returns>The encrypted contact EMV card data.</returns>
        protected override EncryptedContactIccCardData GetEncryptedContactIccCardDataFromTags(
            TlvCollection tags,
            ContactIccCardData contactIccCardData)
        {
            // EMV payloads are marked Dukpt, and the clear EMV tags from the card data are kept
            // with them.
            var encryptedContactIccData = new EncryptedContactIccCardData
            {
                Encryption = EmvDataEncryption.Dukpt,
                EncryptedData = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedDataKsn = tags[E07EncryptedKsnTag].ToHexString(),
                Tags = contactIccCardData.Tags
            };

            return encryptedContactIccData;
        }

        /// <summary>
        /// Gets the contactless EMV card data that is encrypted.
        /// </summary>
        /// <param name="tags">The TLV tags.</param>
        /// <param name="contactlessIccCardData">The clear contactless EMV card data.</param>
        /// <returns>The encrypted contact EMV card data.</returns>
        protected override EncryptedContactlessIccCardData GetEncryptedContactlessIccCardDataFromTags(
            TlvCollection tags,
            ContactlessIccCardData contactlessIccCardData)
        {
            var encryptedContactlessIccData = new EncryptedContactlessIccCardData()
            {
                Encryption = EmvDataEncryption.Dukpt,
                EncryptedData = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedDataKsn = tags[E07EncryptedKsnTag].ToHexString(),
                Tags = contactlessIccCardData.Tags
            };

            return encryptedContactlessIccData;
        }

        /// <summary>
        /// Gets the keyed card data that is encrypted.
        /// </summary>
        /// <param name="tags">The TLV tags.</param>
        /// <param name="keyedCardData">The clear keyed card data.</param>
        /// <returns>The encrypted keyed card data.</returns>
        protected override EncryptedKeyedCardData GetEncryptedKeyedCardDataFromTags(
            TlvCollection tags,
            KeyedCardData keyedCardData)
        {
            // Marked Ksn3Des here, but GetKeyedCardEntryAsync later overwrites Encryption with
            // Dukpt on the keyed-entry path. The account number from the card data is stored as
            // the masked number.
            var encryptedKeyedData = new EncryptedKeyedCardData
            {
                Encryption = CardDataEncryption.Ksn3Des,
                EncryptedData = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedDataKsn = tags[E07EncryptedKsnTag].ToHexString(),
                ExpirationDate = keyedCardData.ExpirationDate,
                MaskedAccountNumber = keyedCardData.AccountNumber,
                SecurityCodeNotPresentReason = keyedCardData.SecurityCodeNotPresentReason
            };
            return encryptedKeyedData;
        }

        /// <summary>
        /// Get the clear card data from the tags.
        /// </summary>
        /// <param name="tags">The clear TLV tags.</param>
        /// <param name="paymentType">The payment data type.</param>
        /// <param name="cardData">The card data.</param>
        /// <returns>The clear card data.</returns>
        private CardData GetClearCardDataFromTags(TlvCollection tags, ushort paymentType, CardData cardData)
        {
            // Swiped and keyed results are new objects built only from the tags. The EMV result is
            // the passed card data with some tags replaced.
            switch (paymentType)
            {
                case E07DataTypeSwiped:
                    return GetClearSwipedCardDataFromTags(tags);
                case E07DataTypeEmv:
                    return GetClearContactIccCardDataFromTags(tags, (ContactIccCardData)cardData);
                case E07DataTypeKeyed:
                    return GetClearKeyedCardDataFromTags(tags);
                default:
                    throw new PinPadException(
                        PinPadErrorCode.Error,
                        $"VerifoneFormAgentXpi clear card data invalid encrypted payment type t={paymentType}");
            }
        }

        private SwipedCardData GetClearSwipedCardDataFromTags(TlvCollection tags)
        {
            // A track stays unset when its clear tag is absent.
            var swipedData = new SwipedCardData();

            if (tags.ContainsKey(EmvTag.ClearTrack1))
            {
                swipedData.Track1 = tags[EmvTag.ClearTrack1].ToAsciiString();
            }

            if (tags.ContainsKey(EmvTag.ClearTrack2))
            {
                swipedData.Track2 = tags[EmvTag.ClearTrack2].ToAsciiString();
            }

            return swipedData;
        }

        private ContactIccCardData GetClearContactIccCardDataFromTags(TlvCollection tags, ContactIccCardData contactIccCardData)
        {
            // Existing entries are overwritten and missing ones added, so the clear values from
            // this response replace any earlier tags with the same key.
            foreach (EmvTag emvTag in E07PossibleClearEmvTags)
            {
                if (tags.ContainsKey(emvTag))
                {
                    if (contactIccCardData.Tags.ContainsKey(emvTag))
                    {
                        contactIccCardData.Tags[emvTag] = tags[emvTag];
                    }
                    else
                    {
                        contactIccCardData.Tags.Add(emvTag, tags[emvTag]);
                    }
                }
            }

            return contactIccCardData;
        }

        private KeyedCardData GetClearKeyedCardDataFromTags(TlvCollection tags)
        {
            // The card number tag is expected to be present; the expiry date is optional.
            var keyedData = new KeyedCardData
            {
                AccountNumber = tags[EmvTag.CardNumber].ToAsciiString(),
            };

            if (tags.ContainsKey(EmvTag.ApplicationExpirationDate))
            {
                keyedData.ExpirationDate = tags[EmvTag.ApplicationExpirationDate].ToAsciiString();
            }

            // A missing security code tag is reported as Illegible rather than as not provided.
            if (!tags.ContainsKey(EmvTag.SecurityCode))
            {
                keyedData.SecurityCodeNotPresentReason = SecurityCodeNotPresentReason.Illegible;
            }
            else
            {
                keyedData.SecurityCode = tags[EmvTag.SecurityCode].ToAsciiString();
                keyedData.SecurityCodeNotPresentReason = SecurityCodeNotPresentReason.Provided;
            }

            return keyedData;
        }

        /// <summary>
        /// Resets the pin pad.
        /// </summary>
        /// <returns>The awaitable task.</returns>
        protected override async Task ResetAsync(bool allowFallbackSwipe)
        {
            // Writes a cancel packet and does not wait for a reply. allowFallbackSwipe is passed
            // into the request.
            var request = new Requests.XPI.CancelRequest(false, allowFallbackSwipe);
            await this.WritePacketAsync(request.CreateRequestString()).ConfigureAwait(false);
        }


        /// <summary>
        /// Gets the keyed card entry.
        /// </summary>
        /// <param name="getKeyedCardEntryBeginningEventArgs">The beginning event arguments.</param>
        /// <returns>The card data.</returns>
        protected override async Task<CardData> GetKeyedCardEntryAsync(GetKeyedCardEntryBeginningEventArgs getKeyedCardEntryBeginningEventArgs)
        {
            try
            {
                await this.SetXpiModeAsync(true);

                CardData cardData = await base.GetKeyedCardEntryAsync(getKeyedCardEntryBeginningEventArgs);
                // Encrypted keyed results are relabelled Dukpt, replacing the Ksn3Des value set by
                // GetEncryptedKeyedCardDataFromTags.
                var encryptedKeyedCard = cardData as EncryptedKeyedCardData;
                if (encryptedKeyedCard != null)
                {
                    encryptedKeyedCard.Encryption = CardDataEncryption.Dukpt;
                }

                return cardData;
            }
            finally
            {
                await this.SetXpiModeAsync(false);
            }

        }

        protected override void Initialize()
        {
            base.Initialize();

            // The constructor body and most methods read formAgentCommon, so it must be created
            // here before they run. It shares the pad's transport and request handler.
            this.formAgentCommon = new VeriFoneFormAgentPinPadCommon(this.Transport, new FileResourceHandler(), this.RequestHandler, new VeriFoneFormAgentCardParser());

            // in pin entry mode, don't want security code
            this.CanDoSecurityCodeEntry = false;
            // Some of these flags are changed again on connect, where security code, PIN, postal
            // code and contactless MSD entry are all set to true.
            this.CanDoSignatureEntry = true;
            this.CanDoInputEntry = true;
            this.CanDoContactlessIccCardEntry = true;
            this.CanDoContactlessMsdCardEntry = true;
        }

        /// <summary>
        /// Transport on pin pad connected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected sealed override void TransportOnPinPadConnected(object sender, EventArgs eventArgs)
        {
            try
            {
                // Runs synchronously by blocking on each async call. XPI mode is cleared first.
                // The form-agent version query then fills in the model, prefix, display and
                // loadedPackages before the XPI version query runs.
                SetXpiModeAsync(false).GetAwaiter().GetResult();
                FormAgentVersionInformation formAgentInfo = this.GetFormAgentVersionInformationAsync().GetAwaiter().GetResult();
                XpiVersionInformation xpiInfo = this.GetXpiVersionInformationAsync().GetAwaiter().GetResult();

                // The country mode is fixed to Usa, so each capability below is always set to
                // true.
                this.XpiCountryMode = CountryCode.Usa;
                this.CanDoSecurityCodeEntry = this.XpiCountryMode == CountryCode.Usa;
                this.CanDoPinEntry = this.XpiCountryMode == CountryCode.Usa;
                this.CanDoPostalCodeEntry = this.XpiCountryMode == CountryCode.Usa;
                this.CanDoContactlessMsdCardEntry = this.XpiCountryMode == CountryCode.Usa;

                // The reset happens before the connected event is raised, so listeners see a pad
                // that has already been reset.
                this.ResetAsync().GetAwaiter().GetResult(); // should put us in idle

                // Fire connection event after having loaded the versions
                PinPadConnectedEventArgs pinPadConnectedEventArgs = new PinPadConnectedEventArgs(
                    formAgentInfo.Model,
                    formAgentInfo.SerialNumber,
                    formAgentInfo.ApplicationVersion + " " + xpiInfo.ApplicationVersion,
                    formAgentInfo.OperatingSystemVersion,
                    xpiInfo.SecurityVersion,
                    xpiInfo.EmvKernelVersion,
                    null);
                this.OnPinPadConnected(pinPadConnectedEventArgs);
            }
            catch (Exception ex)
            {
                // Any failure in the sequence raises the connection-error event instead of the
                // connected event.
                Log.Error("VerifoneFormAgentXPI connection event", ex);
                this.OnPinPadConnectionError();
            }
        }

        private async Task<FormAgentVersionInformation> GetFormAgentVersionInformationAsync()
        {
            var faInfo = new FormAgentVersionInformation();

            var request = new GetVersionRequest();
            var response = await this.RequestHandler.SendRequestAsync<GetVersionResponse>(request);
            // loadedPackages is replaced on every call; this is how UpdateLoadedPackages refreshes
            // it after downloads.
            this.loadedPackages = response.PackageVersions;
            foreach (var entry in response.VersionItems)
            {
                switch (entry.Key)
                {
                    case "APP":
                        faInfo.ApplicationVersion = entry.Value;
                        break;
                    case "OS":
                        faInfo.OperatingSystemVersion = entry.Value;
                        // Takes the rightmost run of digits as the major version. Example: "ABC12"
                        // gives "12", which is stored as "12.0.0" under the key "OS".
                        var regex = Regex.Match(entry.Value, @"\d+", RegexOptions.RightToLeft);
                        var operatingSystemVersion = new Version(regex.Value + ".0.0");

                        // Dictionary.Add throws if the reply's package list already contains an
                        // "OS" key.
                        loadedPackages.Add("OS", operatingSystemVersion.ToString());
                        break;
                    case "UNITID":
                        faInfo.SerialNumber = entry.Value;
                        break;
                    case "MODEL":

                        faInfo.Model = entry.Value;

                        // The model name must parse as an MxType, ignoring case; Enum.Parse throws
                        // otherwise.
                        formAgentCommon.Type = (MxType)System.Enum.Parse(typeof(MxType), faInfo.Model, true);

                        if (formAgentCommon.Type == MxType.Mx870)
                        {
                            formAgentCommon.DeviceFormPrefix = "FA_";
                        }
                        else
                        {
                            // Drops the first two characters of the model. Example: "MX915" gives
                            // "915" and the prefix "915_FA_", and the display is rebuilt with
                            // them.
                            var model = entry.Value.Substring(2);
                            formAgentCommon.DeviceFormPrefix = model + "_FA_";
                            this.pinPadDisplay = new VerifoneFormAgentXpiPinPadDisplay(this.Transport, this.PacketValidator,
                                                                                        model, this.requestHandler, this.formAgentCommon.DeviceFormPrefix);
                        }

                        break;
                }
            }
            return faInfo;
        }

        private async Task<XpiVersionInformation> GetXpiVersionInformationAsync()
        {
            var request = new SerialNumberBlockRequest();
            var response = await this.requestHandler.SendRequestAsync<SerialNumberBlockResponse>(request);
            if (!response.Successful)
            {
                // An unsuccessful S95 reply throws, which the connect handler turns into a
                // connection error.
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFormAgentXPI S95 error");
            }

            return response.XpiInfo;
        }

        /// <summary>
        /// Sets the XPI mode
        /// </summary>
        /// <returns>awaitable task.</returns>
        private async Task SetXpiModeAsync(bool on)
        {
            // Only records the flag: no command is sent and the task completes at once.
            xpiModeOn = on;
            await Task.FromResult(0);
        }

        /// <summary>
        /// Clears the display.
        /// </summary>
        /// <returns>The awaitable task.</returns>
        public override async Task ClearDisplayAsync()
        {
            await this.clearDisplay.ClearDisplayAsync(this.RequestGuid);
        }

        /// <summary>
        /// Waits for the customer to remove the card.
        /// </summary>
        /// <returns>True if card was removed; otherwise false.</returns>
        public override async Task<bool> RemoveCardAsync()
        {
            // The display is cleared before the base class waits for the card to be removed.
            await this.ClearDisplayAsync();
            return await base.RemoveCardAsync();
        }

        /// <summary>
        /// Initializes V/SPoC settings 
        /// ADE on and sets header string
        /// Card response format for BINs configured as Non-ISO (BinConfig.ini)
        /// Disables base 64 for ReadFrame (we ask for binary instead)
        /// </summary>
        private async Task<bool> CardDataEncryptionInitializeAsync()
        {
            var softwareVariables = new List<string>
            {
                "ADE_SETTING",
                "CARD_RESPONSE_FORMAT",
                "VSD_BASE64OUT"
            };
            Log.Debug($"VerifoneFAXPI getting current Form Agent P2PE configuration", this.RequestGuid);
            // The key indexer of OrderedDictionary returns null for a missing name, so an absent
            // variable counts as needing a write below.
            var faCurrentConfiguration = await this.veriFoneFormAgentConfiguration.GetConfigurationAsync(softwareVariables, this.RequestGuid);

            var faDesiredConfiguration = new OrderedDictionary();
            var encryptionEnabled = faCurrentConfiguration["ADE_SETTING"] as string;
            // Each variable is added only when it is blank or differs from its wanted value
            // ("0110", "3" or "1"), so unchanged values are not rewritten.
            if (string.IsNullOrWhiteSpace(encryptionEnabled) || encryptionEnabled != "0110")
            {
                faDesiredConfiguration.Add("ADE_SETTING", "0110");
            }
            var cardResponseFormat = faCurrentConfiguration["CARD_RESPONSE_FORMAT"] as string;
            if (string.IsNullOrWhiteSpace(cardResponseFormat) || cardResponseFormat != "3")
            {
                faDesiredConfiguration.Add("CARD_RESPONSE_FORMAT", "3");
            }
            var useBase64Out = faCurrentConfiguration["VSD_BASE64OUT"] as string;
            if (string.IsNullOrWhiteSpace(useBase64Out) || useBase64Out != "1")
            {
                // keyed data is url encoded otherwise, not sure why that decision was made.
                // we'll use what is at worst binary data that needs converting to our hex strings and
                // keep only one case to work with
                faDesiredConfiguration.Add("VSD_BASE64OUT", "1");
            }

            // Any write means the application must restart; ConfigureAsync merges this result into
            // restartFormAgent.
            bool restartRequired = false;
            if(faDesiredConfiguration.Count != 0)
            {
                Log.Debug($"VerifoneFAXPI setting Form Agent P2PE configuration", this.RequestGuid);
                await this.veriFoneFormAgentConfiguration.SetConfigurationAsync(faDesiredConfiguration, this.RequestGuid);
                restartRequired = true;
            }

            // Next, must issue E11 to tell (Xpi) reader how to give us encrypted data
            await this.SetXpiEncryptionMode();

            return restartRequired;
        }

        /// <summary>
        /// Sets the device encryption mode
        /// </summary>
        /// <returns></returns>
        public async Task SetXpiEncryptionMode()
        {
            var request = new SelectEncryptionModeRequest();
            var response = await requestHandler.SendRequestAsync<SelectEncryptionModeResponse>(request);
            if (!response.Successful)
            {
                // An unsuccessful E11 reply throws and aborts configuration.
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneFAXPI E11 response");
            }
        }

        /// <summary>
        /// Downloads FileDownloadList.json files from the pin pad's resources directory and root unless
        /// file exists on pin pad already at the same version or newer.
        /// </summary>
        /// <param name="excludeFiles">Files to exclude from download, if any.</param>
        /// <returns>True if files are downloaded, false otherwise.</returns>
        internal async Task<bool> DownloadFilesAsync(string[] excludeFiles = null)
        {
            var fileDownloadList = GetListOfFilesToDownload();

            // remove items from exclusion list
            if (excludeFiles != null)
            {
                // Each excluded name removes at most the first list entry with that exact name.
                // Names not in the list are ignored.
                for (int i = 0; i < excludeFiles.Length; i++)
                {
                    if (fileDownloadList.Select(s => s.Name).Contains(excludeFiles[i]))
                    {
                        fileDownloadList.Remove(fileDownloadList.First(s => s.Name == excludeFiles[i]));
                    }
                }
            }


            // True is returned whenever something is left, even if ShouldFilesFromListBeDownloaded
            // later skips every file.
            if (fileDownloadList.Count == 0)
            {
                Log.Info("VerifoneFAXPI no files to download");
                return false;
            }

            // All disk files are handled before any resource file.
            await this.DownloadDiskFiles(fileDownloadList);
            await this.DownloadResourceFiles(fileDownloadList);
            return true;
        }

        private bool CreatePreferredAidFileOnDisk(ConfigurationEvent configurationBeginningEventArgs)
        {
            // Any preference other than Debit or Credit writes nothing and returns false, which
            // makes ConfigureAsync exclude the file from download.
            if (configurationBeginningEventArgs.PreferredAid != (int)PreferredAidType.Debit && configurationBeginningEventArgs.PreferredAid != (int)PreferredAidType.Credit)
            {
                return false;
            }

            Log.Debug("VerifoneXPI configuring Preferred AID", RequestGuid);
            List<string> debitAids = new List<string>();
            List<string> creditAids = new List<string>();
            List<string> aids = new List<string>();


            foreach (var ridConfiguration in configurationBeginningEventArgs.EmvConfiguration.RidConfigurations)
            {
                foreach (var aidConfiguration in ridConfiguration.AidConfigurations)
                {
                    // The AID is the RID followed by the PIX. EmvUtility.IsDebitAid sorts it, and
                    // anything that is not debit counts as credit.
                    var emvAid = ridConfiguration.Rid + aidConfiguration.Pix;
                    if (EmvUtility.IsDebitAid(emvAid))
                    {
                        debitAids.Add(emvAid);
                    }
                    else
                    {
                        creditAids.Add(emvAid);
                    }
                }
            }

            Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            // The INI is written into the folder of the executing assembly, found from its
            // CodeBase URI after escape sequences are removed.
            System.UriBuilder uri = new System.UriBuilder(thisExe.CodeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            var sourceIniPath = new FileInfo(path);
            var sourceCreatorIni = new VeriFoneIniFileBuilder(sourceIniPath.Directory?.ToString() + @"\PreferredAIDs.INI");
            var sourceIndex = 1;

            // The preferred group comes first. Example: debit preferred, with debit AID A and
            // credit AIDs B and C, gives PAID1=A, PAID2=B and PAID3=C in the PreferredAIDs
            // section.
            if (configurationBeginningEventArgs.PreferredAid == (int)PreferredAidType.Debit)
            {
                aids.AddRange(debitAids);
                aids.AddRange(creditAids);
            }
            else
            {
                aids.AddRange(creditAids);
                aids.AddRange(debitAids);
            }

            foreach (string aid in aids)
            {
                sourceCreatorIni.Write($"PAID{sourceIndex.ToString()}", aid, "PreferredAIDs");
                sourceIndex++;
            }
            // Returns true even when no AIDs were configured and no entries were written.
            return true;
        }

        private bool ShouldFilesFromListBeDownloaded(IVeriFoneFormAgentFileDownloadItem fileDownloadItem)
        {
            // 1. find file loaded
            IVeriFoneFormAgentFileDownloadItem loadedFileDownloadItem = FindFileInLoadedPackages(fileDownloadItem);

            if (fileDownloadItem.Name == PreferredAidFileName)
            {
                Log.Info("PreferredAIDs.INI file should always downloaded to the pinpad besed on Aids on triPOS.EMV.config file. it can be use by turning on 8th byte of D25 command", this.RequestGuid);
                return true;
            }

            // 3. if file is OS and hotfix is downloaded, download it
            if (loadedFileDownloadItem != null && loadedFileDownloadItem.Package == PackageOsHotfix)
            {
                Log.Info($"Verifone OS hotfix file removal package should be downloaded, because OS hotfix file found on the PIN pad, name: {fileDownloadItem.Name} version: {fileDownloadItem.Version} package: {fileDownloadItem.Package}", this.RequestGuid);
                return true;
            }

            // 3A. if file is OS and the hotfix is Not downloaded and not on pin pad, don't download it
            if (loadedFileDownloadItem == null && fileDownloadItem.Package == PackageOsHotfix)
            {
                Log.Info($"Verifone OS hotfix file removal package should not be downloaded, because OS hotfix file did not find on the PIN pad, name: {fileDownloadItem.Name} version: {fileDownloadItem.Version} package: {fileDownloadItem.Package}", this.RequestGuid);
                return false;
            }

            // 4. if file not loaded, download it
            if (loadedFileDownloadItem == null)
            {
                Log.Info($"VerifoneFAXPI file should be downloaded because no other instance found on the PIN pad, name: {fileDownloadItem.Name} version: {fileDownloadItem.Version} package: {fileDownloadItem.Package}", this.RequestGuid);
                return true;
            }

            Log.Info(
                "VerifoneFAXPI found file on PIN pad, name: " + loadedFileDownloadItem.Name + " package: " +
                loadedFileDownloadItem.Package, this.RequestGuid);

            // if version is newer, download it
            if (fileDownloadItem.Version > loadedFileDownloadItem.Version)
            {
                Log.Info($"VerifoneFAXPI file should be downloaded because lower version found on the PIN pad, name: {fileDownloadItem.Name} download version: {fileDownloadItem.Version} PIN pad version: {loadedFileDownloadItem.Version} package: {fileDownloadItem.Package}", this.RequestGuid);
                return true;
            }

            // file isn't lower version, so must be same or higher, so don't download
            Log.Info($"VerifoneFAXPI file should not be downloaded because same or less version found on the PIN pad, name: {fileDownloadItem.Name} download version: {fileDownloadItem.Version} PIN pad version: {loadedFileDownloadItem.Version} package: {fileDownloadItem.Package}", this.RequestGuid);
            return false;
        }

        private IVeriFoneFormAgentFileDownloadItem FindFileInLoadedPackages(IVeriFoneFormAgentFileDownloadItem fileDownloadItem)
        {
            foreach (KeyValuePair<string, string> fileFromAgent in this.loadedPackages)
            {
                // Matches on package name, ignoring case. The returned item uses the package name
                // as both its name and its package, and the pad's version string as its version.
                if (fileFromAgent.Key.ToUpper() == fileDownloadItem.Package.ToUpper())
                {
                    VeriFoneFormAgentResourceFileDownloadItem loadedFileDownloadItem = new VeriFoneFormAgentResourceFileDownloadItem()
                    {
                        Name = fileFromAgent.Key,
                        Package = fileFromAgent.Key,
                        VersionBacker = fileFromAgent.Value
                    };
                    return loadedFileDownloadItem;
                }
            }

            return null;
        }

        private IList<IVeriFoneFormAgentFileDownloadItem> GetListOfFilesToDownload()
        {

            var fileDownloadListLoader = new FileDownloadListLoader();
            System.Diagnostics.Trace.WriteLine("VeriFoneFormAgentDiskFileDownloadItem");
            // Entries come from VeriFoneFormAgentXpiPinPadDownloadList.json and are loaded as
            // either disk items or resource items.
            var fileDownloadItems = fileDownloadListLoader.LoadList<VeriFoneFormAgentDiskFileDownloadItem, VeriFoneFormAgentResourceFileDownloadItem>("VeriFoneFormAgentXpiPinPadDownloadList.json");
            Log.Info($"VerifoneFAXPI found {fileDownloadItems.Count} files in download list", this.RequestGuid);
            var fileDownloadList = new List<IVeriFoneFormAgentFileDownloadItem>();
            foreach (var item in fileDownloadItems)
            {
                var fileDownloadItem = item as IVeriFoneFormAgentFileDownloadItem;
                if (fileDownloadItem == null)
                {
                    Log.Warn($"VerifoneFAXPI download item is not valid name: {item.Name} version: {item.Version}", this.RequestGuid);
                    continue;
                }

                // UsbOnly items are dropped when there is no transport or it is TCP/IP. TcpIpOnly
                // items are dropped only when a transport exists and is not TCP/IP, so with no
                // transport they are kept.
                if (fileDownloadItem.Type == VeriFoneFormAgentFileDownloadItemType.UsbOnly)
                {
                    if (this.Transport == null || this.IsTcpIp())
                    {
                        Log.Info($"VerifoneFAXPI ingoring USB file because transport is TCP/IP name: {fileDownloadItem.Name} version: {fileDownloadItem.Version}", this.RequestGuid);
                        continue;
                    }
                }

                if (fileDownloadItem.Type == VeriFoneFormAgentFileDownloadItemType.TcpIpOnly)
                {
                    if (this.Transport != null && !this.IsTcpIp())
                    {
                        Log.Info($"VerifoneFAXPI ingoring TCP/IP file because transport is USB name: {fileDownloadItem.Name} version: {fileDownloadItem.Version}", this.RequestGuid);
                        continue;
                    }
                }

                // Disk items are checked before resource items; anything else is logged and left
                // out of the list.
                var diskFileDownloadItem = item as VeriFoneFormAgentDiskFileDownloadItem;
                if (diskFileDownloadItem != null)
                {
                    Log.Info($"VerifoneFAXPI disk file name: {diskFileDownloadItem.Name} version: {diskFileDownloadItem.Version} package: {diskFileDownloadItem.Package} path: {diskFileDownloadItem.Path}", this.RequestGuid);
                    fileDownloadList.Add(diskFileDownloadItem);
                    continue;
                }

                var resourceFileDownloadItem = item as VeriFoneFormAgentResourceFileDownloadItem;
                if (resourceFileDownloadItem != null)
                {
                    Log.Info($"VerifoneFAXPI resource file name: {resourceFileDownloadItem.Name} version: {resourceFileDownloadItem.Version} package: {resourceFileDownloadItem.Package}", this.RequestGuid);
                    fileDownloadList.Add(resourceFileDownloadItem);
                    continue;
                }

                Log.Info($"VerifoneFAXPI file is not correct format name: {item.Name} version: {item.Version} type: {item.GetType()}", this.RequestGuid);
            }
            return fileDownloadList;
        }

        private async Task DownloadResourceFiles(IList<IVeriFoneFormAgentFileDownloadItem> fileDownloadList)
        {
            var fileDownloadListLoader = new FileDownloadListLoader();
            foreach (var fileDownloadItem in fileDownloadList)
            {
                var resourceFileDownloadItem = fileDownloadItem as VeriFoneFormAgentResourceFileDownloadItem;
                if (resourceFileDownloadItem != null && this.ShouldFilesFromListBeDownloaded(resourceFileDownloadItem))
                {
                    Log.Debug($"VerifoneFAXPI downloading resource file name: {resourceFileDownloadItem.Name} version: {resourceFileDownloadItem.Version}", this.RequestGuid);

                    try
                    {
                        // Errors from the progress text are swallowed, so a display problem does
                        // not stop the download.
                        await ClearDisplayAsync();
                        await this.DisplayTextAsync(string.Format("DOWNLOADING\n{0}\n\nPLEASE WAIT...", resourceFileDownloadItem.Name), 0);
                    }
                    catch
                    {

                    }
                    // Resource content is found by name. The bool from FileWriteAsync says whether
                    // the write rebooted the device, which selects the wait below.
                    var resourceStream = fileDownloadListLoader.FindResourceFile(resourceFileDownloadItem.Name);
                    bool fileWriteCausedReboot;
                    try
                    {
                        fileWriteCausedReboot = await this.veriFoneFormAgentFileHelper.FileWriteAsync(resourceFileDownloadItem.Name, resourceStream, true, this.RequestGuid);
                    }
                    catch
                    {
                        Log.Error("VerifoneFAXPI failed downloading resource file", this.RequestGuid);
                        // A write failure is logged and rethrown, which ends the whole download
                        // pass and ConfigureAsync with it.
                        throw;
                    }

                    // Waits before the next file and then refreshes loadedPackages.
                    await this.WaitForRestartOrRebootAfterFileWriteAsync(fileWriteCausedReboot);
                }
            }

        }

        private async Task DownloadDiskFiles(IList<IVeriFoneFormAgentFileDownloadItem> fileDownloadList)
        {
            var fileDownloadListLoader = new FileDownloadListLoader();

            foreach (var fileDownloadItem in fileDownloadList)
            {
                var diskFileDownloadItem = fileDownloadItem as VeriFoneFormAgentDiskFileDownloadItem;
                // Same flow as DownloadResourceFiles, except that the stream is read from disk
                // through FindDiskFile.
                if (diskFileDownloadItem != null && ShouldFilesFromListBeDownloaded(fileDownloadItem))
                {
                    Log.Debug($"VerifoneFAXPI downloading disk file name: {diskFileDownloadItem.Name} version: {diskFileDownloadItem.Version}", this.RequestGuid);

                    try
                    {
                        await ClearDisplayAsync();
                        await this.DisplayTextAsync(string.Format("DOWNLOADING\n{0}\n\nPLEASE WAIT...", diskFileDownloadItem.Name), 0);
                    }
                    catch
                    {

                    }
                    var diskStream = fileDownloadListLoader.FindDiskFile(diskFileDownloadItem.Name);

                    bool fileWriteCausedReboot;
                    try
                    {
                        fileWriteCausedReboot = await this.veriFoneFormAgentFileHelper.FileWriteAsync(diskFileDownloadItem.Name, diskStream, true, this.RequestGuid);
                    }
                    catch
                    {
                        Log.Error("VerifoneFAXPI failed downloading disk file", this.RequestGuid);
                        throw;
                    }

                    // Why wait for reboot or restart after file write? There are two main reasons.
                    // 1: The Verifone device waits about 2-3 seconds after receiving the application download
                    //    to reboot or restart for a software-only download. If we immediately request another
                    //    file, we get an error response.
                    // 2: If we download more files immediately after a transport not-ready error, the download
                    //    aborts and pin pad shows a "Disk Full" error.
                    // Previously we waited a set time (10 seconds), now we wait until the Verifone endpoint
                    // closes its stream, which is much better than a set time.

                    await this.WaitForRestartOrRebootAfterFileWriteAsync(fileWriteCausedReboot);
                }
            }

        }

        private async Task WaitForRestartOrRebootAfterFileWriteAsync(bool fileWriteCausedReboot)
        {
            // Waits for a reboot when the write caused one; otherwise waits for an application
            // restart, passing 5000 as its limit.
            if (fileWriteCausedReboot)
            {
                Log.Debug("VerifoneFAXPI waiting for reboot after file download", this.RequestGuid);
                try
                {
                    await this.formAgentCommon.WaitForRebootAsync(this.RequestGuid);
                }
                catch
                {
                    Log.Error("VerifoneFAXPI failed waiting for reboot", this.RequestGuid);
                    throw;
                }
            }
            else
            {
                Log.Debug("VerifoneFAXPI waiting for restart after file download", this.RequestGuid);
                try
                {
                    await this.formAgentCommon.WaitForApplicationRestartAsync(5000, this.RequestGuid);
                }
                catch
                {
                    Log.Error("VerifoneFAXPI failed waiting for reboot", this.RequestGuid);
                    throw;
                }
            }

            // Refreshing package versions after each file lets later decisions in the same pass
            // see what was just installed.
            await UpdateLoadedPackages();
        }

        private Task UpdateLoadedPackages()
        {
            return this.GetFormAgentVersionInformationAsync();
        }

        protected override async Task<OrderedDictionary> GetConfigurationAsync(string[] variables)
        {
            GetConfigurationVariableRequest request =
                new GetConfigurationVariableRequest
                {
                    VariableNames = new List<string>(variables)
                };

            GetConfigurationVariableResponse response = await
                this.requestHandler.SendRequestAsync<GetConfigurationVariableResponse>(request);

            // Failure throws with the device's error message. On success the reply's variables are
            // returned unchanged, so names the device leaves out are missing from the dictionary.
            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{response.ErrorMessage}");
            }

            return response.Variables;
        }

        protected override async Task SetConfigurationAsync(string variable, string value)
        {
            // A single variable is sent through the same path as the batch overload.
            var variables = new OrderedDictionary(1) { { variable, value } };
            await SetConfigurationAsync(variables);
        }

        protected override async Task SetConfigurationAsync(OrderedDictionary variables)
        {
            SetConfigurationVariableRequest request =
                new SetConfigurationVariableRequest
                {
                    Variables = variables
                };

            SetConfigurationVariableResponse response =
                await this.requestHandler.SendRequestAsync<SetConfigurationVariableResponse>(request);

            // Failure throws; all variables in the request share one success result.
            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{response.ErrorMessage}");
            }
        }


        private async Task SetClockAsync()
        {
            var cmd = new StringBuilder("XCLOCK");
            cmd.Append(PinPadTransport.StringFs);
            // Appends the current UTC time in yyyyMMddHHmmss form after an FS separator.
            cmd.Append(DateTime.Now.ToUniversalTime().ToString("yyyyMMddHHmmss"));

            var reply = await this.formAgentCommon.WriteReadPacketAsync(cmd.ToString(), NonUserInputTimeout, this.RequestGuid, "XCLOCK".Length);
            var replyAscii = reply.ToAsciiString();
            // The reply is split on FS. It must have at least two fields, the first "XCLOCK" and
            // the second "1"; otherwise a PinPadException names the field that failed.
            var replyTlv = replyAscii.Split(PinPadTransport.FsChar);
            if (replyTlv.Length < 2)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneFAXPI XCLOCK response flds={replyTlv.Length}");
            }
            if (replyTlv[0] != "XCLOCK")
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneFAXPI XCLOCK response type={replyTlv[0]}");
            }
            if (replyTlv[1] != "1")
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneFAXPI XCLOCK response code={replyTlv[1]}");
            }
        }

        /// <summary>
        /// Gets input from the pin pad.
        /// </summary>
        /// <param name="prompt">The prompt.</param>
        /// <param name="formatType">The format type.</param>
        /// <returns>The input.</returns>
        protected override async Task<string> GetInputAsync(Prompt prompt, InputFormatType? formatType)
        {
            string keyboardInput = null;
            // The prompt must be a VeriFoneFormAgentXpiPrompt, as built by LoadInputPrompts; any
            // other type throws InvalidCastException.
            var formAgentPrompt = (VeriFoneFormAgentXpiPrompt)prompt;
            LoadInputFormats();

            // A missing or unknown format falls back to the prompt's default format.
            if (!formatType.HasValue || !inputFormats.ContainsKey(formatType.Value))
            {
                Log.Warn("Format ID does not exist. Using default format :" + formAgentPrompt.DefaultFormatType, this.RequestGuid);
                formatType = formAgentPrompt.DefaultFormatType;
            }

            var inputFormat = inputFormats[formatType.Value];
            keyboardInput = await this.formAgentCommon.GetKeyboardInputAsync(
                formAgentPrompt.Text,
                formAgentPrompt.IsAlphaNumeric,
                (short)formAgentPrompt.MinEntries,
                formAgentPrompt.Options,
                inputFormat.DisplayString,
                inputFormat.FormatString,
                this.RequestGuid);

            // Amount-like prompts have their commas removed. Example: "1,234.56" becomes
            // "1234.56". Other prompt types and empty input are returned unchanged.
            return ((prompt.PromptType == InputPromptType.TransactionAmount ||
                    prompt.PromptType == InputPromptType.Cashback ||
                    prompt.PromptType == InputPromptType.Tip)
                    && !string.IsNullOrEmpty(keyboardInput))
                        ? keyboardInput.Replace(",", string.Empty) : keyboardInput;
        }

        /// <summary>
        /// Loads the input prompts.
        /// </summary>
        /// <param name="isCanada">Indicates whether or not it is Canada.</param>
        protected override void LoadInputPrompts(bool isCanada)
        {
            // Built once; later calls keep the existing dictionary whatever isCanada is.
            if (this.InputPrompts != null)
            {
                return;
            }

            // Each prompt's DefaultFormatType must be a key in LoadInputFormats, because
            // GetInputAsync indexes the formats with it.
            this.InputPrompts = new Dictionary<InputPromptType, Prompt>
            {
                {InputPromptType.Tip, new VeriFoneFormAgentXpiPrompt
                    {
                        PromptType = InputPromptType.Tip,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.DollarSignCommaPeriod,
                        Text = "Enter tip amount",
                        Options = 0x61D3
                    }
                },
                {InputPromptType.Cashback, new VeriFoneFormAgentXpiPrompt
                    {
                        PromptType = InputPromptType.Cashback,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.DollarSignCommaPeriod,
                        Text = "Please enter cashback",
                        Options = 0x61D3
                    }
                },
                {InputPromptType.TransactionAmount, new VeriFoneFormAgentXpiPrompt
                    {
                        PromptType = InputPromptType.TransactionAmount,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 9,
                        DefaultFormatType = InputFormatType.DollarSignCommaPeriod,
                        Text = "Please enter new amount",
                        Options = 0x61D3
                    }
                },
                {InputPromptType.PostalCode, new VeriFoneFormAgentXpiPrompt
                    {
                        PromptType = InputPromptType.PostalCode,
                        IsAlphaNumeric = false,
                        MinEntries = 5,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.NineDigit,
                        Text = "Enter ZIP code",
                        Options = 0x61D3
                    }
                },
                {InputPromptType.TelephoneNumber, new VeriFoneFormAgentXpiPrompt
                    {
                        PromptType = InputPromptType.TelephoneNumber,
                        IsAlphaNumeric = false,
                        MinEntries = 10,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Phone,
                        Text = "Enter home phone number",
                        Options = 0x61D3
                    }
                },
                {InputPromptType.CashierNumber, new VeriFoneFormAgentXpiPrompt
                    {
                        PromptType = InputPromptType.CashierNumber,
                        IsAlphaNumeric = false,
                        MinEntries = 4,
                        MaxEntries = 4,
                        DefaultFormatType = InputFormatType.FourDigit,
                        Text = "Please enter your 4-digit EasyPay Code below:",
                        Options = 0x61F3
                    }
                },
                {InputPromptType.UserIdNumber, new VeriFoneFormAgentXpiPrompt
                    {
                        PromptType = InputPromptType.UserIdNumber,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 20,
                        DefaultFormatType = InputFormatType.IdNumber,
                        Text = "Please Enter ID Number",
                        Options = 0x61D3
                    }
                }
            };
        }

        /// <summary>
        /// Loads the input formats.
        /// </summary>
        private void LoadInputFormats()
        {
            if (this.inputFormats != null)
            {
                return;
            }

            // Each display string is as long as its format string, position for position; the
            // dollar format, for example, is 15 characters in both.
            this.inputFormats = new Dictionary<InputFormatType, VeriFoneFormAgentXpiInputFormat>
            {
                {InputFormatType.NineDigit, new VeriFoneFormAgentXpiInputFormat
                    {
                        DisplayString = "          ",
                        FormatString = "NNNNNNNNNN"
                    }
                },
                {InputFormatType.CommaPeriod, new VeriFoneFormAgentXpiInputFormat
                    {
                        DisplayString = "   ,   ,   ",
                        FormatString = "NNNcNNNcNNN"
                    }
                },
                {InputFormatType.DollarSignComma, new VeriFoneFormAgentXpiInputFormat
                    {
                        DisplayString = "$   ,   ,   ",
                        FormatString = "CNNNcNNNcNNN"
                    }
                },
                {InputFormatType.DollarSignCommaPeriod, new VeriFoneFormAgentXpiInputFormat
                    {
                        DisplayString = "$   ,   ,  0.00",
                        FormatString = "CNNNcNNNcNNNCNN"
                    }
                },
                {InputFormatType.Phone, new VeriFoneFormAgentXpiInputFormat
                    {
                        DisplayString = "(   )    -    ",
                        FormatString = "CNNNCCNNNCNNNN"
                    }
                },
                {InputFormatType.FourDigit, new VeriFoneFormAgentXpiInputFormat
                    {
                        DisplayString = "    ",
                        FormatString = "NNNN"
                    }
                },
                {InputFormatType.IdNumber, new VeriFoneFormAgentXpiInputFormat
                    {
                        DisplayString = "                    ",
                        FormatString = "NNNNNNNNNNNNNNNNNNNN"
                    }
                }
            };
        }

        public override Task DisplayAsync(DisplayRequestDto request)
        {
            // Sends the request text through the model-specific display.
            return pinPadDisplay.DisplayMessageAsync(request.Text, this.RequestGuid);
        }

        private Task DisplayTextAsync(string text, int timeout)
        {
            // the form agent as a 4 x 20 character display and is not the same format as text sent to a plain verifone
            if (this.xpiModeOn)
            {
                // The timeout is passed only in XPI mode; the form-agent path does not take one.
                return pinPadDisplay.DisplayTextAsync(text, timeout, this.RequestGuid);
            }
            else
            {
                // form agent text is terminated by \x1c characters and paging happens independently
                text = text.Replace(PinPadTransport.StringUs, "\n");
                return pinPadDisplay.DisplayTextAsync(text, this.RequestGuid);
            }
        }

        public override Task DisplayAsync(ScrollingDisplayData scrollingData)
        {
            return pinPadDisplay.ScrollAsync(scrollingData, this.RequestGuid);
        }

        public override async Task RestoreAndClearStateEmvFlow(bool isApproved, TransactionType transactionType, TransactionDataEntryModeDto transactionDataEntryMode = TransactionDataEntryModeDto.ContactIcc)
        {
            // Verifies whether card was removed by the customer and if not
            // card will be cancelled
            bool result = await this.IsCardInsertedAsync();
            // The reset runs only when the check reports a card still inserted; when no card is
            // inserted, nothing is done.
            if (result)
            {
                await this.ResetAsync().ConfigureAwait(false);
            }
        }

        public static bool CheckContactlessEmvCardEntry(string applicationVersionString)
        {
            // A plain substring test on the version string, so "ABC0054.1" returns true.
            return applicationVersionString.Contains("0054.");
        }

        private async Task ConfigureDiscoverContactlessApplicationVersionNumber()
        {
            Log.Debug("VerifoneXPI checking XPI Discover Contactless Application Version", RequestGuid);
            // Single-variable read through the base class. Any value other than "0001", including
            // a missing one, leads to a write and a waited reboot.
            var discoverContactlessAVN = await this.GetConfigurationAsync("[iab]CTLS_DISCOVER_AVN").ConfigureAwait(false);

            if (discoverContactlessAVN != "0001")
            {
                Log.Debug("VerifoneXPI setting XPI Discover Contactless Application Version", RequestGuid);
                await this.SetConfigurationAsync("[iab]CTLS_DISCOVER_AVN", "0001").ConfigureAwait(false);

                Log.Debug("VerifoneXPI waiting for reboot because of configuration change", RequestGuid);
                await this.RebootAsync(true).ConfigureAwait(false);
            }
        }
        private async Task ConfigureRefundTypeContactless()
        {
            Log.Debug("VerifoneXPI checking XPI Refund Type Contactless", RequestGuid);
            // Same pattern for the refund type: any value other than "Y" is written and the device
            // is rebooted.
            var refundTypeAsExpected = await this.GetConfigurationAsync("[iab]rfndtyp").ConfigureAwait(false);

            if (refundTypeAsExpected != "Y")
            {
                Log.Debug("VerifoneXPI setting XPI Discover Contactless Application Version", RequestGuid);
                await this.SetConfigurationAsync("[iab]rfndtyp", "Y").ConfigureAwait(false);

                Log.Debug("VerifoneXPI waiting for reboot because of configuration change", RequestGuid);
                await this.RebootAsync(true).ConfigureAwait(false);
            }
        }
    }
}
