using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Commands.Reboot;
using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.VeriFone
{
    public partial class VeriFoneXpiPinPad : PinPad
    {
        /// <summary>
        /// Timeout for commands that need no user input
        /// </summary>
        protected const int NonUserInputTimeout = 10000;

        /// <summary>
        /// Device buffer time
        /// </summary>
        public const int UserInputTimeoutDeviceBuffer = 6000;

        /// <summary>
        /// Sixty second fixed timeout for manual and d-factor
        /// </summary>
        protected const int UserInputWithFixedSixtySecondTimeout = 75000;

        /// <summary>
        /// Ninety second timeout for detecting card removal
        /// </summary>
        private const int UserInputTimeoutForCardRemoveInMilliseconds = 90000;

        /// <summary>
        /// Wait for S95 prompt to be dismissed
        /// </summary>
        protected const string S95Command = "S95";

        /// <summary>
        /// Min response length
        /// </summary>
        protected const int S95MinimumResponseLength = 2;

        /// <summary>
        /// S95 success
        /// </summary>
        protected const string S95Success = "00";

        /// <summary>
        /// s95 response size
        /// </summary>
        protected const int S95MinimumResponseFieldCount = 4;

        /// <summary>
        /// X72 Command 
        /// </summary>
        private const string X72Command = "72";

        /// <summary>
        /// Displays the idle prompt.
        /// </summary>
        private const string Z8Command = "Z8";

        /// <summary>
        ///  Command sent to current XPI device for reader (MSR) to activate and process card data.
        /// </summary>
        private const string S20Command = "S20";

        /// <summary>
        /// Command to get a PIN block configurable to the user needs. 
        /// Will use the default PAN (configured using X06) to calculate the PIN block and then send it back to the host.
        /// </summary>
        private const string X71Command = "71";

        /// <summary>
        /// Response Function Key Indicator length
        /// </summary>
        private const int X71ResponseFunctionKeyIndicatorLength = 1;

        /// <summary>
        /// Response minimum Ksn length
        /// </summary>
        private const int X71ResponseMinimumKsnLength = 10;

        /// <summary>
        /// Response Pin Block Length wit/hout prefix
        /// </summary>
        private const int X71ResponsePinBlockLength = 16;

        /// <summary>
        /// Response minimum Data length
        /// </summary>
        private const int X71ResponseMinimumDataLength = 27;    // with function+ksn+pblock+sblock, sblock is an empty length

        /// <summary>
        /// Command to enter an ONLINE PIN
        /// </summary>
        private const string Z62Command = "Z62.";

        private const string Z62PinbypassResponse = "0";

        /// <summary>
        /// Timeout response
        /// </summary>
        private const string Z62Timeout = "06";

        /// <summary>
        /// Cancel key response
        /// </summary>
        private const string Z62CancelKey = "03";

        /// <summary>
        /// Key Press Input Command
        /// </summary>
        private const string S16Command = "S16";

        /// <summary>
        /// Valid key press input response has a minimum length of 2
        /// </summary>
        private const int S16MinimumResponseLength = 2;

        /// <summary>
        /// The key pressed is a valid key as defined in table 3-3 for the reader that is being used.
        /// </summary>
        private const string S16Success = "00";

        /// <summary>
        /// The user has not entered any key for a specified amount of time during the timeout set by W09*. 
        /// When this occurs the reader exits and sends this text message to the target system. 
        /// Note: Timeouts are not configurable.
        /// </summary>
        private const string S16Timeout = "02";

        /// <summary>
        /// The user has pressed the red key (not valid for enter PIN). 
        /// Depending on the device and the <force clear all><user exit> settings, 
        /// this will either remove a single character or the entire entry and when the user is done 
        /// the device will respond with the S16 <fs> <03>.
        /// </summary>
        private const string S16CancelKey = "03";

        /// <summary>
        /// The user has pressed the yellow key (AKA Clear) to remove a single character.
        /// If the user removes all characters entered, the VFI device does not provide a response to the host 
        /// if configured with X50 0. If your host is configured to use a numeric prompt style, 
        /// make sure it does not acknowledge the key press message. Depending on the device and the 
        /// <force clear all><user exit> settings, the user may have the option to also use the yellow 
        /// key to remove the entire entry, and when the user is done the device will respond with the S16 <fs> <03>
        /// </summary>
        private const string S16ClearKey = "04";

        /// <summary>
        /// Manual PAN Entry
        /// </summary>
        private const string S23Command = "S23";

        /// <summary>
        /// Min response length
        /// </summary>
        private const int S23MinimumResponseLength = 5;

        /// <summary>
        /// s23 response size
        /// </summary>
        private const int S23MinimumResponseFieldCount = 10;

        /// <summary>
        /// Success
        /// </summary>
        private const string S23Success = "00";

        /// <summary>
        /// The user has not entered any key for a specified amount of time during the timeout set by W09*.
        /// When this occurs the reader exits and sends this text message to the target system.
        /// Note: Timeouts are not configurable.
        /// </summary>
        private const string S23Timeout = "02";

        /// <summary>
        /// The user has pressed the red key (not valid for enter PIN).
        /// Depending on the device and the <force clear all><user exit> settings,
        /// this will either remove a single character or the entire entry and when the user is done
        /// the device will respond with the S16 <fs> <03>.
        /// </summary>
        private const string S23CancelKey = "03";

        /// <summary>
        /// The user has pressed the yellow key (AKA Clear) to remove a single character.
        /// If the user removes all characters entered, the VFI device does not provide a response to the host
        /// if configured with X50 0. If your host is configured to use a numeric prompt style,
        /// make sure it does not acknowledge the key press message. Depending on the device and the
        /// <force clear all><user exit> settings, the user may have the option to also use the yellow
        /// key to remove the entire entry, and when the user is done the device will respond with the S16 <fs> <03>
        /// </summary>
        private const string S23ClearKey = "04";

        /// <summary>
        /// Command Get PIN Keypad Input For Line Display
        /// </summary>
        private const string Z52Command = "Z52";

        /// <summary>
        /// Response Get PIN Keypad Input For Line Display 
        /// </summary>
        private const string Z51Response = "Z51";

        /// <summary>
        /// Response minimum length
        /// </summary>
        private const int Z51MinimumResponseLength = 3;

        /// <summary>
        /// Timeout Z-51 response
        /// </summary>
        private const string Z51Timeout = "?";

        /// <summary>
        /// Z-51 Enter Pressed
        /// </summary>
        private const string Z51EnterPressedWithNoInput = "\0";

        /// <summary>
        /// Z52 Maximum prompt length
        /// </summary>
        private const int MaximumPromptLengthVx805 = 9;

        /// <summary>
        /// Z52 Maximum choice length
        /// </summary>
        private const int MaximumChoiceLengthVx805 = 7;

        /// <summary>
        /// Maximum prompt length
        /// </summary>
        private const int MaximumPromptLengthVx820 = 16;

        /// <summary>
        /// Maximum choice length
        /// </summary>
        private const int MaximumChoiceLengthVx820 = 16;

        /// <summary>
        /// Z52 Maximum prompt length
        /// </summary>
        private const int MaximumPromptLengthVx690 = 16;

        /// <summary>
        /// Maximum choice length
        /// </summary>
        private const int MaximumChoiceLengthVx690 = 16;

        /// <summary>
        /// Capture: Dialog Box with User-Selectable Choices
        /// </summary>
        private const string S13Command = "S13";

        /// <summary>
        /// Capture: Only 2 maximum prompt lines possible
        /// </summary>
        private const int S13MaximumPromptLines = 2;

        /// <summary>
        /// The S13 response has a minimum length of 2.
        /// </summary>
        private const int S13MinimumResponseLength = 2;

        /// <summary>
        /// A valid user choice has been selected.
        /// </summary>
        private const string S13Ok = "00";

        /// <summary>
        /// The user has not entered any key for a specified amount of time during the timeout
        /// set by the X04 timeout option. When this occurs the reader exits and sends
        /// this text message to the target system.
        /// Note: Timeouts are not configurable.
        /// </summary>
        private const string S13Timeout = "02";

        /// <summary>
        /// The user pressed the Cancel key (red key).
        /// If configured with C36 <operator abort>-1 (default) the device's host sends a S13 <fs> 02 to itself
        /// (simulating a timeout and consuming the time configured by the X04 command). It is recommended not to configure
        /// the X50 command to request feedback from these simulated E00 commands.
        /// Doing so is detrimental because these simulated responses are not exactly what the host is expecting and
        /// clutters the UART.
        /// </summary>
        private const string S13CancelKey = "03";

        /// <summary>
        /// The user clicked the clear button (qql). This button is supported on K400 and MX915. Displays on the VX 675 listed as Qql.
        /// </summary>
        private const string S13ClearKey = "04";

        /// <summary>
        /// Option 1 selected
        /// </summary>
        private const string S13Choice1 = "10";

        /// <summary>
        /// Option 2 selected
        /// </summary>
        private const string S13Choice2 = "11";

        /// <summary>
        /// Option 3 selected
        /// </summary>
        private const string S13Choice3 = "12";

        /// <summary>
        /// Option 4 selected
        /// </summary>
        private const string S13Choice4 = "13";

        /// <summary>
        /// Get configuration variables
        /// </summary>
        private const string M40Command = "M40";

        /// <summary>
        /// Minimum response fields
        /// </summary>
        private const int M40MinimumResponseFieldCount = 2;

        /// <summary>
        /// Variable min Var fields
        /// </summary>
        private const int M40VarMinimumConfigItemCount = 2;

        /// <summary>
        /// Set configuration variables
        /// </summary>
        private const string M41Command = "M41";

        /// <summary>
        /// Minimum response fields
        /// </summary>
        private const int M41MinimumResponseFieldCount = 2;

        /// <summary>
        /// M41 success
        /// </summary>
        private const string M41Success = "1";

        /// <summary>
        /// RLE Encrypted card data tag.
        /// </summary>
        private const EmvTag E07EncryptedCardDataTag = (EmvTag)0x9020;

        /// <summary>
        /// RLE Encrypted KSN tag
        /// </summary>
        private const EmvTag E07EncryptedKsnTag = (EmvTag)0x9021;

        /// <summary>
        /// DFEL Encrypted card data tag.
        /// </summary>
        private const EmvTag E07DfEncryptedCardDataTag = (EmvTag)0xDF9020;

        /// <summary>
        /// DFEL Encrypted KSN tag
        /// </summary>
        private const EmvTag E07DfEncryptedKsnTag = (EmvTag)0xDF9021;

        /// <summary>
        /// Length of command
        /// </summary>
        private const int CxxCommandLength = 3;

        /// <summary>
        /// Response Ccode length
        /// </summary>
        private const int CxxResponseCodeLength = 2;

        /// <summary>
        /// Length count
        /// </summary>
        private const int CxxLengthCount = 2;

        /// <summary>
        /// Low Byte from Response
        /// </summary>
        private const int CxxResponseLengthHighByteIndex = 5;

        /// <summary>
        /// High Byte from Response
        /// </summary>
        private const int CxxResponseLengthLowByteIndex = 6;

        /// <summary>
        /// Command to activate chip reader as part of an EMV request
        /// </summary>
        private const string C30Command = "C30";

        /// <summary>
        /// Activate contact chip reader response
        /// </summary>
        private const string C31Response = "C31";

        /// <summary>
        /// Activate contact chip reader minimum response length
        /// </summary>
        private const int C31MinimumResponseLength = 5;

        /// <summary>
        /// Command to read data from chip card
        /// </summary>
        private const string C32Command = "C32";

        /// <summary>
        /// Read chip data response
        /// </summary>
        private const string C33Response = "C33";

        /// <summary>
        /// Read card minimum response length
        /// </summary>
        private const int C33MinimumResponseLength = 5;

        /// <summary>
        /// Command to send EMV version of S20 with chip and magnetic stripe
        /// </summary>
        private const string C34Command = "C34";

        /// <summary>
        /// Min C34 response length
        /// </summary>
        private const int C34MinimumResponseLength = 5;

        /// <summary>
        /// Command to cancel an active S20 command 
        /// </summary>
        private const string C36Command = "C36";

        /// <summary>
        /// Min C36 response length
        /// </summary>
        private const int C36MinimumResponseLength = 5;

        /// <summary>
        /// Command to Turn on Power to Contactless Interface
        /// </summary>
        private const string I02Command = "I02";

        /// <summary>
        /// Response if the transaction completed successfully
        /// </summary>
        private const string I02Success = "0";

        /// <summary>
        /// Minimum response length
        /// </summary>
        private const int I02MinimumResponseLength = 4;

        /// <summary>
        /// Command to Get a Smart Card Response
        /// </summary>
        private const string I05Command = "I05";

        /// <summary>
        /// Contactless Interface is Detecting a Card
        /// </summary>
        private const string I05CardPresent = "1";

        /// <summary>
        /// End of emv tag response always one length.
        /// </summary>
        private const string I05ResponseValueLength = "1";

        /// <summary>
        /// Minimum response length
        /// </summary>
        private const int I05MinimumResponseLength = 4;

        /// <summary>
        /// Day 0 Setup Partial
        /// </summary>
        private const string D30Command = "D30";

        /// <summary>
        /// Day 0 Setup Partial Success
        /// </summary>
        private const string D30Success = "00";

        /// <summary>
        /// Day 0 setup response minimum length
        /// </summary>
        private const int D30MinimumResponseLength = 5;

        /// <summary>
        /// Day 0 Setup Full
        /// </summary>
        private const string D32Command = "D32";

        /// <summary>
        /// Day 0 Setup Full Success
        /// </summary>
        private const string D32Success = "00";

        /// <summary>
        /// Day 0 setup response minimum length
        /// </summary>
        private const int D32MinimumResponseLength = 5;

        /// <summary>
        /// EMV Parameter Update
        /// </summary>
        private const string U01Command = "U01";

        /// <summary>
        /// ParameterDownload Response Min Length
        /// </summary>
        private const int U01MinimumResponseLength = 5;

        /// <summary>
        /// EMV Proprietary Tag c1
        /// </summary>
        private const EmvTag PrivateEmvTagC1 = (EmvTag)0xC1;

        /// <summary>
        /// EMV Proprietary Tag c2
        /// </summary>
        private const EmvTag PrivateEmvTagC2 = (EmvTag)0xC2;

        /// <summary>
        /// EMV Contactless Kerne lVersion Tag
        /// </summary>
        private const EmvTag ContactlessKernelVersion = (EmvTag)0x9FA009;

        /// <summary>
        /// EMV Proprietary Tag e1
        /// </summary>
        private const EmvTag PrivateEmvTagE1 = (EmvTag)0xE1;

        /// <summary>
        /// EMV Proprietary Tag e2
        /// </summary>
        private const EmvTag PrivateEmvTagE2 = (EmvTag)0xE2;

        /// <summary>
        /// Memo only
        /// </summary>
        private const EmvTag PrivateEmvTagOnlinePinData = (EmvTag)0x9FA005;

        /// <summary>
        /// Xpi Language Code English
        /// </summary>
        private const string XpiLanguageCodeEnglish = "0";

        /// <summary>
        /// Xpi Language Code French
        /// </summary>
        private const string XpiLanguageCodeFrench = "1";

        /// <summary>
        /// Xpi ZipCode Prompt
        /// </summary>
        private const string XpiPostalCodePrompt = "ENTER ZIP CODE";

        /// <summary>
        /// Xpi Secure Code Prompt
        /// </summary>
        private const string XpiSecurityCodePrompt = "ENTER SEC CODE";

        /// <summary>
        /// The PIN pad display.
        /// </summary>
        private readonly IPinPadDisplay pinPadDisplay;

        /// <summary>
        /// Device state
        /// </summary>
        private string idlePrompt;

        /// <summary>
        /// XPI EMV configuration
        /// </summary>
        internal VerifoneXpiPinPadEmvConfig emvConfiguration;

        /// <summary>
        /// Is configring flag info as per VerifoneVxPinPad
        /// </summary>
        private bool isConfiguring;

        private readonly IPinPadReboot pinPadReboot;

        public override async Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            // Guards against re-entry while the one-time setup below is running. A second call
            // during that time does nothing at all, and that includes the idle-prompt update.
            if (!this.isConfiguring)
            {
                if (!this.IsConfigured)
                {
                    this.isConfiguring = true;
                    try
                    {
                    // Order matters here. The card reader is disabled before the reset, so it
                    // stays off until a card-read command, reset or S94 turns it back on.
                    await this.DisableCardReaderUnlessCardReadRequestAsync().ConfigureAwait(false);
                    await this.ResetAsync().ConfigureAwait(false);
                    await this.ConfigureSecurityCodeClearAsync().ConfigureAwait(false);

                    // True only when the EMV optional-flag step reports that the device must
                    // reboot for its settings to take effect.
                    var isEmvConfigRebootRequired = await this.ConfigurationAsync(configurationBeginningEventArgs, this.emvConfiguration).ConfigureAwait(false);
                    // Short-circuit: the restart wait runs only when a reboot was requested. If
                    // the device does not come back, setup fails and IsConfigured stays false.
                    if (isEmvConfigRebootRequired &&
                        !await this.pinPadReboot.WaitForRestartAsync(configurationBeginningEventArgs.UnitTest).ConfigureAwait(false))
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI has not responded after restart");
                    }

                    // These are set only after every step above has succeeded. A throw on the way
                    // leaves the pad unconfigured, so the next call retries the whole setup.
                    this.WaitForCardToBeRemoved = configurationBeginningEventArgs.WaitForCardToBeRemoved;
                    this.IsConfigured = true;
                    }
                    finally
                    {
                        this.isConfiguring = false;
                    }
                }

                // The idle prompt is compared with the raw value stored last time, not the
                // sanitized text. Sending the same prompt again therefore skips the Z8 write.
                if (this.idlePrompt != configurationBeginningEventArgs.IdlePrompt)
                {
                    var idlePromptDisplay = " "; // empty string is an error
                    if (!string.IsNullOrWhiteSpace(configurationBeginningEventArgs.IdlePrompt))
                    {
                        // change displayable special chars for device, leave the rest, just to make clear and concise
                        idlePromptDisplay = this.pinPadDisplay.SpacesForInvalidCharacters(configurationBeginningEventArgs.IdlePrompt);
                    }

                    // display idle message
                    await this.WritePacketAsync(Z8Command + idlePromptDisplay).ConfigureAwait(false);
                    // Reset follows the Z8 write, as it does in the setup sequence above.
                    await this.ResetAsync().ConfigureAwait(false);
                    // Stores the raw value, including null or whitespace, so the comparison above
                    // matches on the next call.
                    this.idlePrompt = configurationBeginningEventArgs.IdlePrompt;
                }
            }
        }

        /// <summary>
        /// Disable the card reader (magstripe and chip) unless a card read command, reset, or S94 is issued
        /// </summary>
        /// <returns></returns>
        protected async Task DisableCardReaderUnlessCardReadRequestAsync()
        {
            // A fire-and-forget write: no response is read or checked.
            await this.WritePacketAsync("Q44").ConfigureAwait(false);
        }

        public virtual async Task<bool> ConfigurationAsync(ConfigurationEvent configurationBeginningEventArgs, IPinPadEmvConfig emvConfig)
        {
            // EMV settings are pushed only when an EMV configuration exists and at least one of
            // chip, contactless MSD or contactless EMV is enabled.
            if (configurationBeginningEventArgs.EmvConfiguration != null && (configurationBeginningEventArgs.EmvEnabled || configurationBeginningEventArgs.ContactlessMsd || configurationBeginningEventArgs.EmvContactlessEnabled))
            {
                // .Value throws InvalidOperationException if IsDisplayCustomAidScreen is null when
                // EMV is configured.
                this.IsDisplayCustomAidScreen = configurationBeginningEventArgs.IsDisplayCustomAidScreen.Value;
                this.IsDebitSupported = configurationBeginningEventArgs.IsDebitSupported;
                this.IsDebitRefundSupported = configurationBeginningEventArgs.IsDebitRefundSupported;
                await emvConfig.ConfigEmvAsync(configurationBeginningEventArgs, RequestGuid).ConfigureAwait(false);
            }

            // Runs on every configuration, even when EMV is disabled. Its result alone decides
            // whether ConfigureAsync waits for a restart.
            var isEmvOptionalFlagRebootRequired = await emvConfig.ConfigureEmvOptionalFlagsAsync(configurationBeginningEventArgs, RequestGuid).ConfigureAwait(false);

            return isEmvOptionalFlagRebootRequired;
        }

        /// <summary>
        /// C set these variables once to initial values on VOS.
        /// For XPI devices, configuring this value on VOS does not work so this method tries to configure it on XPI instead.
        /// </summary>
        protected virtual async Task ConfigureSecurityCodeClearAsync()
        {
            Log.Debug("VerifoneXPI checking XPISVCCODECLR", RequestGuid);
            // Reads the current value first, so the write and reboot happen only when the value
            // differs from "1".
            var XPISVCCODECLR = await GetConfigurationAsync("XPISVCCODECLR").ConfigureAwait(false);
            if (XPISVCCODECLR != "1")
            {
                Log.Debug("VerifoneXPI setting XPISVCCODECLR", RequestGuid);
                await this.SetConfigurationAsync("XPISVCCODECLR", "1").ConfigureAwait(false);
                Log.Debug("VerifoneXPI waiting for reboot because of configuration change", RequestGuid);
                // Each change costs a device reboot, which is why the value is compared before it
                // is written.
                await RebootAsync(true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This is to resolve error A15 "Aid Not Supported" when testing Appendix SJ test cases.
        /// Removing BC scheme to make it work.
        /// </summary>
        protected virtual async Task ConfigureAppendixSJCBSchemeAsync()
        {
            Log.Debug("VerifoneXPI checking ctls_scheme_params", RequestGuid);

            // Compared against the exact string it would write, so a device that already holds it
            // is not rebooted.
            var ctlsSchemeParams = await GetConfigurationAsync("ctls_scheme_params").ConfigureAwait(false);
            if (ctlsSchemeParams != "9F5201031F53027B009F5303730000")
            {
                Log.Debug("VerifoneXPI setting ctls_scheme_params", RequestGuid);
                await this.SetConfigurationAsync("ctls_scheme_params", "9F5201031F53027B009F5303730000").ConfigureAwait(false);
                Log.Debug("VerifoneXPI waiting for reboot because of configuration change", RequestGuid);
                await RebootAsync(true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This sets the additional_reader_params TLV parameter and required reader configuration.
        /// </summary>
        /// <returns></returns>
        protected virtual async Task ConfigureAdditionalReaderParamsAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            Log.Debug("VerifoneXPI checking additional_reader_params", RequestGuid);
            // Builds the expected value first, so the device is written and rebooted only when its
            // current value differs.
            var additionalReaderParamsValue = this.GenerateAdditionalReaderParamsValue(configurationBeginningEventArgs.EmvConfiguration);

            var currentaAdditionalReaderParams = await GetConfigurationAsync("additional_reader_params").ConfigureAwait(false);
            if (currentaAdditionalReaderParams != additionalReaderParamsValue)
            {
                Log.Debug("VerifoneXPI setting additional_reader_params", RequestGuid);
                await this.SetConfigurationAsync("additional_reader_params", additionalReaderParamsValue).ConfigureAwait(false);
                Log.Debug("VerifoneXPI waiting for reboot because of configuration change", RequestGuid);
                await RebootAsync(true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets a single configuration variable using M40 
        /// </summary>
        /// <param name="variable">name of the configuration variable</param>
        /// <returns>value of the configuration variable</returns>
        protected async Task<string> GetConfigurationAsync(string variable)
        {
            var result = await this.GetConfigurationAsync(new[] { variable }).ConfigureAwait(false);
            // Picks the first entry by position. An empty dictionary makes this throw
            // ArgumentOutOfRangeException. A variable returned without "=" yields null.
            return result[0] as string;
        }

        /// <summary>
        /// Generates the ARP tag value.
        /// </summary>
        /// <param name="emvConfig"></param>
        /// <returns></returns>
        public string GenerateAdditionalReaderParamsValue(EmvConfiguration emvConfig)
        {
            // Requires a RID configuration for "A000000025". If there is none, Array.Find returns
            // null and the next dereference throws NullReferenceException.
            var ridConfig = Array.Find(emvConfig.RidConfigurations, item => item.Rid == "A000000025");

            // Fixed per-transaction-type limits in currency units, used for tag 1F61. There must
            // be exactly two entries, because the 1F61 length below is hard-coded as 46.
            Dictionary<string, EmvContactlessRidConfiguration> tag1f61Data = new Dictionary<string, EmvContactlessRidConfiguration>();
            tag1f61Data.Add("06", new EmvContactlessRidConfiguration { MaximumTransactionAmount = 7.00M, TerminalFloorLimit = 0M, CvmRequiredLimit = 2.00M });
            tag1f61Data.Add("0B", new EmvContactlessRidConfiguration { MaximumTransactionAmount = 3.00M, TerminalFloorLimit = 0M, CvmRequiredLimit = 0M });

            StringBuilder additionalReaderParams = new StringBuilder();
            var configCount = 0;
            // Counts the properties of the contactless configuration whose value is non-null and
            // renders as non-empty text, using reflection. Adding a property to that type changes
            // the count.
            foreach (var propertyInfo in ridConfig.ContactlessConfiguration.GetType().GetProperties())
            {
                var value = propertyInfo.GetValue(ridConfig.ContactlessConfiguration);
                if (value != null && !String.IsNullOrEmpty(value.ToString()))
                {
                    configCount++;
                }
            }
            // One fewer than the counted properties. For example, 5 populated properties give 4
            // entries in tag 1F13.
            var d19Count = configCount - 1;

            this.AppendARPDefaultLimitsCapabilitiesValue(additionalReaderParams, d19Count);
            this.AppendARPFallBackDataFlagValue(additionalReaderParams);
            this.AppendARPDefaultDynamicReaderLimitValue(additionalReaderParams, ridConfig.ContactlessConfiguration);
            this.AppendARPSetsofDynamicReaderLimitsValue(additionalReaderParams, tag1f61Data);
            this.AppendARCUPIsqPBOCEnhancedSupportedValue(additionalReaderParams);

            return additionalReaderParams.ToString();
        }

        private void AppendARPDefaultLimitsCapabilitiesValue(StringBuilder sb, int d19Count)
        {
            sb.Append("1F13");
            // The length is two bytes per entry (index byte plus "E8"). For example, d19Count 4
            // gives a length of 8, then entries 0 to 3 each followed by "E8".
            sb.Append((d19Count * 2/*encoded {Transaction Type byte & limit byte}.Length*/).IntToHex());
            for (var i = 0; i < d19Count; i++)
            {
                sb.Append(i.IntToHex());
                sb.Append("E8"); // default limit 0 capabilities
            }
        }

        private void AppendARPFallBackDataFlagValue(StringBuilder sb)
        {
            sb.Append("1FE2");
            // The length is 1 byte, and the value follows as "01".
            sb.Append(1.IntToHex());
            sb.Append("01");
        }

        private void AppendARPDefaultDynamicReaderLimitValue(StringBuilder sb, EmvContactlessRidConfiguration ctlsConfig)
        {
            // reductant 01, setting tag value length 21
            sb.Append("1F60");
            // 21 bytes is three groups of a one-byte "01" marker and a 12-digit amount, which is 6
            // bytes. So 3 × (1 + 6) = 21.
            sb.Append(21.IntToHex());

            // tag 9F06 AID default
            sb.Append("01");

            // tag DF8124 Reader Contactless Transaction Limit (Default)
            sb.Append(((Int32)((ctlsConfig.MaximumTransactionAmount + (decimal)0.01) * 100)).ToString("D12"));

            // tag DF8123 Reader Contactless Floor Limit (Default)
            sb.Append("01");
            // Converted to whole cents with truncation. For example, 12.345 becomes 1234, written
            // as "000000001234".
            sb.Append(((Int32)(ctlsConfig.TerminalFloorLimit * 100)).ToString("D12"));

            // tag DF8126 Reader CVM Required Limit (Default)
            sb.Append("01");
            sb.Append(((Int32)(ctlsConfig.CvmRequiredLimit * 100)).ToString("D12"));
        }

        private void AppendARPSetsofDynamicReaderLimitsValue(StringBuilder sb, Dictionary<string,EmvContactlessRidConfiguration> tag1f61Data)
        {
            sb.Append("1F61");
            // 46 = 2 entries × 23 bytes. Each entry is a length byte, a type byte and 21 bytes of
            // limits. This holds only while tag1f61Data has exactly two entries.
            sb.Append(46.IntToHex());

            // Dictionary order decides the write order, which here is "06" then "0B".
            foreach (var data in tag1f61Data)
            {
                // reductant 01, use fixed value 22
                sb.Append(22.IntToHex());
                // tag 9C Transaction Type
                sb.Append(data.Key);
                // tag 9F06 AID default
                sb.Append("01");

                // tag DF8124 Reader Contactless Transaction Limit
                sb.Append(((Int32)(data.Value.MaximumTransactionAmount * 100)).ToString("D12"));

                // tag DF8123 Reader Contactless Floor Limit
                sb.Append("01");
                sb.Append(((Int32)(data.Value.TerminalFloorLimit * 100)).ToString("D12"));

                // tag DF8126 Reader CVM Required Limit
                sb.Append("01");
                sb.Append(((Int32)(data.Value.CvmRequiredLimit * 100)).ToString("D12"));
            }
        }

        private void AppendARCUPIsqPBOCEnhancedSupportedValue(StringBuilder sb)
        {
            sb.Append("1F53");
            // The length is 1 byte, and the value follows as "00".
            sb.Append(1.IntToHex());
            sb.Append("00");
        }

        /// <summary>
        /// gets one or more configuration variables using M40
        /// </summary> 
        protected virtual async Task<OrderedDictionary> GetConfigurationAsync(params string[] variables)
        {
            // create configuration request string
            var builder = new StringBuilder(M40Command);
            // Each requested name is prefixed with the field separator, so the request reads
            // M40<FS>name1<FS>name2.
            foreach (var item in variables)
            {
                builder.Append(PinPadTransport.StringFs); // append variable separator
                builder.Append(item);
            }

            var response = await WriteReadPacketAsync(builder.ToString(), NonUserInputTimeout).ConfigureAwait(false);
            
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI M40 response is null");
            }

            // Any response shorter than the command name cannot carry the "M40" echo.
            if (response.Length < M40Command.Length)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI M40 response len={response.Length}");
            }

            var responseString = response.ToAsciiString();
            var fields = responseString.Split(PinPadTransport.FsChar);

            // perform error checks
            if (fields.Length < M40MinimumResponseFieldCount)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI M40 response flds={fields.Length}");
            }

            if (fields[0] != M40Command)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI M40 response type={fields[0]}");
            }

            // package individual response options into the dictionary
            var dictionary = new OrderedDictionary(variables.Length);
            // Starts at 1 because field 0 is the echoed command name. Blank fields are skipped, so
            // entries may be fewer than the variables requested.
            for (var i = 1; i < fields.Length; i++)
            {
                var field = fields[i];
                if (!string.IsNullOrWhiteSpace(field))
                {
                    // Only the text up to a second "=" is kept. For example, "a=b=c" stores "b"
                    // under "a".
                    var items = field.Split(new[] { "=" }, StringSplitOptions.None);
                    if (items.Length < M40VarMinimumConfigItemCount)
                    {
                        Log.Warn($"VerifoneXPI M40 response fieldIndex={i - 1} field={fields[i]}", RequestGuid);
                        // A name returned twice makes OrderedDictionary.Add throw
                        // ArgumentException, here and below.
                        dictionary.Add(items[0], null);
                    }
                    else
                    {
                        dictionary.Add(items[0], items[1]);
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// sets a single configuration variable using M41
        /// </summary>
        /// <param name="variable"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected virtual async Task SetConfigurationAsync(string variable, string value)
        {
            // Keeps a single write going through the same M41 path as a batch.
            var variables = new OrderedDictionary(1) {{variable, value}};
            await this.SetConfigurationAsync(variables).ConfigureAwait(false);
        }

        /// <summary>
        /// sets one or more configuration variables using M41
        /// </summary>
        /// <param name="variables"></param>
        /// <returns></returns>
        protected virtual async Task SetConfigurationAsync(OrderedDictionary variables)
        {
            // Create configuration request string
            var builder = new StringBuilder(M41Command);
            // Builds M41<FS>name=value for each entry, in dictionary order. A null value is
            // appended as empty text.
            foreach (System.Collections.DictionaryEntry field in variables)
            {
                builder.Append(PinPadTransport.StringFs);
                builder.Append(field.Key);
                builder.Append("=");
                builder.Append(field.Value);
            }

            // execute the command
            var fields = await this.WriteReadPacketFieldsWithChecksAsync(builder.ToString(), NonUserInputTimeout, M41Command.Length, M41MinimumResponseFieldCount).ConfigureAwait(false);
            // Field 0 must echo the command. Each later field is one variable's result, in the
            // order sent.
            if (fields[0] != M41Command)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI M41 response type={fields[0]}");
            }

            // check success for each variable write
            for (var i = 1; i < fields.Length; i++)
            {
                // Every write must report "1". The first failure throws, and i-1 gives the
                // position of the failing variable in the request.
                if (fields[i] != M41Success)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI M41 response v={i - 1} fieldIndex={fields[i]}");
                }
            }
        }

        /// <summary>
        /// Does nothing; only a completed task is returned.
        /// </summary>
        public override async Task SetRebootTimeAsync(TimeSpan rebootTime, bool waitForReboot = true)
        {
            // NOTE: S00 command not currently supported in XPI.
            await Task.FromResult(0).ConfigureAwait(false);
        }

        public override async Task SetRebootTimeAsync(IPinPadReset reset, TimeSpan rebootTime, bool waitForReboot = true)
        {
            // NOTE: S00 command not currently supported in XPI.
            await Task.FromResult(0).ConfigureAwait(false);
        }

        /// <summary>
        /// No reboot time is kept on XPI (S00 is not supported), so zero is returned.
        /// </summary>
        public override Task<TimeSpan> GetRebootTimeAsync()
        {
            return Task.FromResult(TimeSpan.Zero);
        }

        /// <summary>
        /// XPI keeps no suspended EMV data to resume, so there is nothing to set.
        /// </summary>
        public override Task SetEmvTDataToResumeEmvAsync()
        {
            return Task.FromResult(0);
        }

        public override Task<FleetDto> GetFleetPromptsAsync(List<SupportedFleetPrompts> fleetPromptList)
        {
            throw new NotSupportedException();
        }

        public override Task<string> GetFleetPDSeqNumberAsync(bool isFleetEnabled = false)
        {
            throw new NotSupportedException();
        }

        public override async Task<CardData> GetCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            // A non-positive timeout leaves the existing UserInputTimeout unchanged.
            if (getCardEntryBeginningEventArgs.UserInputTimeout > 0)
            {
                this.UserInputTimeout = getCardEntryBeginningEventArgs.UserInputTimeout;
            }

            // In the cloud these flags come from each card-entry request, not from configuration.
            if (EnvironmentUtility.IsCloud())
            {
                this.IsDisplayCustomAidScreen = getCardEntryBeginningEventArgs.IsDisplayCustomAidScreen;
                this.IsDebitRefundSupported = getCardEntryBeginningEventArgs.IsDebitRefundSupported;
                this.IsDebitSupported = getCardEntryBeginningEventArgs.IsDebitSupported;
            }

            // A null request is treated as Skip, and any action other than Continue returns null
            // without touching the device.
            getCardEntryBeginningEventArgs = getCardEntryBeginningEventArgs ?? new GetCardEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getCardEntryBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return null;
            }

            // Precedence: EMV wins when allowed, then swipe, then keyed. Swipe and keyed are taken
            // only when this is not an EMV fallback.
            if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & CardEntryMethods.Emv) == CardEntryMethods.Emv)
            {
                return await this.GetIccCardDataAsync(getCardEntryBeginningEventArgs).ConfigureAwait(false);
            }

            if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & CardEntryMethods.Swiped) == CardEntryMethods.Swiped && !getCardEntryBeginningEventArgs.IsEmvFallback)
            {
                // The "as" cast yields null when the request is not a keyed-entry request.
                return await this.GetSwipedCardDataAsync_S16(getCardEntryBeginningEventArgs as GetKeyedCardEntryBeginningEventArgs).ConfigureAwait(false);
            }

            if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & CardEntryMethods.Keyed) == CardEntryMethods.Keyed && !getCardEntryBeginningEventArgs.IsEmvFallback)
            {
                return await this.GetKeyedCardEntryAsync(getCardEntryBeginningEventArgs as GetKeyedCardEntryBeginningEventArgs).ConfigureAwait(false);
            }

            if (getCardEntryBeginningEventArgs.IsEmvFallback)
            {
                // The fallback flag is cleared before the swipe-only read, so a later call on the
                // same request does not take the fallback path again.
                getCardEntryBeginningEventArgs.IsEmvFallback = false;
                return await this.GetSwipedOnlyCardEntryAsync(getCardEntryBeginningEventArgs).ConfigureAwait(false);
            }

            // Reached when no allowed entry method applies and this is not a fallback. This
            // includes an empty method set.
            throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI invalid allowed card entry methods m={getCardEntryBeginningEventArgs.AllowedEntryMethods}");
        }

        /// <summary>
        /// Gets card data for swiped transactions
        /// </summary>
        /// <param name="getCardEntryBeginningEventArgs"></param>
        /// <returns></returns>
        private async Task<CardData> GetSwipedCardDataAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            var ppResponseMessageS20 = await GetResponseToS20CommandMessageAsync().ConfigureAwait(false);
            ppResponseMessageS20.ThrowIfInvalidResponseLength(this.RequestGuid);
            // Length and timeout are checked before cancellation, so a timed-out read never falls
            // back to keyed entry.
            ppResponseMessageS20.ThrowIfTimout(this.RequestGuid);

            // Cancelling the swipe is an error only when keyed entry is not allowed. Otherwise the
            // cancel switches to manual entry.
            if (ppResponseMessageS20.UserCancelled(this.RequestGuid) && !KeyedEntryIsAllowed(getCardEntryBeginningEventArgs))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, "VerifoneXPI S20 cancelled response");
            }

            CardData cardData;

            if (ppResponseMessageS20.UserCancelled(this.RequestGuid))
            {
                // user cancelled, process the key-in
                cardData = await this.GetKeyedCardEntryAsync(getCardEntryBeginningEventArgs as GetKeyedCardEntryBeginningEventArgs ?? new GetKeyedCardEntryBeginningEventArgs(BeginningEventAction.Skip)).ConfigureAwait(false);
            }
            else
            {
                // continue to handle this card read
                cardData = await this.GetSwipedCardDataAsync(ppResponseMessageS20).ConfigureAwait(false);
            }

            return cardData;
        }

        /// <summary>
        /// Gets card data for swiped transactions
        /// </summary>
        /// <param name="ppResponseMessageS20"></param>
        /// <returns></returns>
        private async Task<CardData> GetSwipedCardDataAsync(ResponseMessageS20 ppResponseMessageS20)
        {
            // Code 01 is reported as BadCard before the generic failure check, which would
            // otherwise report it as a plain Error.
            if (ppResponseMessageS20.ResponseCode == "01")
            {
                string error = ErrorMessages.InvalidCardRead + " : VeriFoneXPI S20 response code 01";
                throw new PinPadException(PinPadErrorCode.BadCard, $"{error}");
            }

            //S20 possible responses: 00==Success, 01==BadRead, 02==UserTimeOut, 03==UserCancel, 04==ClearKeyPressed
            ppResponseMessageS20.ThrowIfFailed(new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI S20 error response e={ppResponseMessageS20.ResponseCode}; Unable to read card"), this.RequestGuid);
            // The field count is checked only after success is confirmed.
            ppResponseMessageS20.ThrowIfInvalidFieldLength(new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI S20 error response fields f={ppResponseMessageS20.Fields.Length}"), this.RequestGuid);

            var cardData = this.SetCardDataIfActionWasSwiped(ppResponseMessageS20, null);
            // Runs after the swipe mapping and receives its result, so tap data can replace or
            // extend it.
            cardData = SetCardDataIfActionWasTapped(ppResponseMessageS20, cardData);

            // The result is taken from the encrypted-data step, not the plain card data built
            // above.
            var cardDataWithEncryptedData = await this.GetEncryptedCardDataAsync(cardData).ConfigureAwait(false);

            return cardDataWithEncryptedData;
        }
    }
}
