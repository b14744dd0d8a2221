namespace TriPos.PinPads.Ingenico
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Commands.Idle;
    using TriPos.PinPads.Commands.Reboot;
    using TriPos.PinPads.Commands.Reset;
    using TriPos.PinPads.Configuration;
    using TriPos.PinPads.Display;
    using TriPos.PinPads.Exceptions;
    using TriPos.PinPads.Ingenico.Messages;
    using TriPos.PinPads.Ingenico.UPPDevice;
    using TriPos.PinPads.Ingenico.Utilities;
    using TriPos.PinPads.Transport;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Resources;
    using TriPos.Shared.Utilities;

    /// <summary>
    /// This is a parent class for the Ingenico RBA and UPP PIN pads implementing an interface for the
    /// Ingenico protocol.  Each device has unique and shared Ingenico commands.  The mutually shared commands are
    /// implemented in this class.
    ///
    /// This class converts the common interface on the IPinPad to the Ingenico interface using a number of methods
    /// that invoke the appropriate Ingenico commands to implement them. There are also some unique features between
    /// the devices. The device model reported on connection determines the device capabilities.
    /// </summary>
    public partial class IngenicoRbaPinPad : PinPad
    {
        /// <summary>
        /// Default 60-second timeout for commands that require user data entry.
        /// </summary>
        public int UserInputTimeout
        {
            get;
            set;
        } = 60000;

        public int UserInputTimeoutSplitter
        {
            get;
            set;
        } = 1000;

        public int UserPinEntryTimeout
        {
            get;
            set;
        } = 70000;

        /// <summary>
        /// Default 10-second timeout for commands that do not require user data entry.
        /// </summary>
        public const int NonUserInputTimeout = 10000;

        /// <summary>
        /// Default 30-second timeout for the unit data request.
        /// </summary>
        public const int UnitDataInputTimeout = 30000;

        // Whether CardRemove method is being called for the first time or not during the transaction
        protected bool isCardRemoveMethodCalledForFirstTime;

        // Daily reboot time configuration
        private const string ConfigDailyRebootTime = "0007_0046";

        // PIN pad configuration ID that enables external AID selection
        private const string ExternalAidSelectionConfiguration = "0019_0020";

        // Configuration key for the form version
        protected const string FormVersion = "0014_0025";

        // Value indicating that external AID selection is enabled for all AIDs
        protected const string ExternalAidSelectionEnabled = "1";

        // Default version information in case it is unavailable
        protected const string DefaultPciVersion = "0.0.0.0.00.00-0000";

        // PIN pad configuration ID that status the count of supported languages
        private const string ConfigLanguageCount = "0007_0003";

        protected const string NoReasonToDecline = "85";

        // Maximum display message length for iSC and iPP for form, prompts
        private const int RbaMaximumMessageLength = 244;

        // Maximum display message length for UPP
        private const int UppMaximumMessageLength = 4093;

        // Tag representing Host Response Availability
        private const Shared.Common.EmvTag RbaHostResponseAvailableTag = Shared.Common.EmvTag.HostResponseAvailable;

        // EMV tag indicator in "Get Tag" command response - Refer to Publication 27-B GET.TAG section
        // 'T': Tag of an EMV (part of the payment package) data element
        private const char RbaEmvTagIndicator = 'T';

        /// <summary>
        /// Non-EMV tag indicator in "Get Tag" command response - Refer to Publication 27-B GET.TAG section.
        /// Format: D:&lt;&lt;TAG&gt;&lt;Format&gt;:&lt;Length&gt;:&lt;Value&gt;
        /// Example: D:4100h:0002:0000
        /// 'D': Tag that is not part of an EMV payment package (payment environment)
        /// </summary>
        private const char RbaNonEmvTagIndicator = 'D';

        // Separator between a non-EMV tag name/tag and the tag value
        private const string RbaEmvTagSeparator = ":";

        /// <summary>
        /// Format "a" (ASCII) for a non-EMV tag contained in a 'Get Tag' command response as described in chapter 27-B, section Get.Tag
        /// </summary>
        private const char RbaEmvTagFormatAscii = 'a';

        /// <summary>
        /// Format "h" (hex) for a non-EMV tag contained in a 'Get Tag' command response as described in chapter 27-B, section Get.Tag
        /// </summary>
        private const char RbaEmvTagFormatHex = 'h';

        // Mask representing Issuer Script Results
        protected const uint IngenicoIssuerScriptResults = 0xDF11;
        private const int MaximumChoicesiSc = 6;
        private const int MaximumChoicesiPp = 4;

        // Text used to clear a label on the display
        private const string ClearLabelTextString = " ";

        protected RbaType rbaType;
        protected IngenicoPinPadFileDownloader fileDownloader;
        internal IngenicoPinPadConfiguration pinPadConfiguration;
        protected readonly IngenicoPinPadDisplay ingenicoPinPadDisplay;

        /// <summary>
        /// Sets the external AID selection config for this device.
        /// </summary>
        protected string ExternalAidSettingOnDevice { get; set; }

        /// <summary>
        /// Sets the <see cref="LanguagePreference"/> so the next TransactionAsync uses the device language.
        /// </summary>
        protected string LanguagePreference
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the pin pad type.
        /// </summary>
        /// <value>The type of the pin pad.</value>
        public override Shared.Common.PinPadType Type => Shared.Common.PinPadType.Ingenico;

        /// <summary>
        /// Gets and sets the idle screen configuration.
        /// </summary>
        public override Shared.Configuration.PinPadIdleScreenConfig IdleScreen
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the suggested maximum receipt width in characters.
        /// </summary>
        /// <value>The suggested maximum receipt width in characters.</value>
        public override Shared.Common.PrintFormat PrintFormat => Shared.Common.PrintFormat.Unlimited;

        /// <summary>
        /// Gets the maximum number of choices the device can display for a choice input.
        /// </summary>
        private int MaximumChoices
        {
            get
            {
                // Models not listed here throw, so choice input must only be used on devices that
                // appear in this switch.
                switch (this.rbaType)
                {
                    case RbaType.iPP320:
                    case RbaType.iPP350:
                    case RbaType.iCM122:
                    case RbaType.iSMP4:
                    case RbaType.L3000:
                    case RbaType.LK2500:
                    case RbaType.M5000:
                    case RbaType.L3600:
                    case RbaType.S4000:
                        return MaximumChoicesiPp;
                    case RbaType.iSC250:
                    case RbaType.iSC350:
                    case RbaType.iSC480:
                    case RbaType.L5000:
                    case RbaType.L7000:
                    case RbaType.L8000:
                        return MaximumChoicesiSc;
                    default:
                        throw new NotImplementedException(this.rbaType.ToString() + " does not support choice input.");
                }
            }
        }

        private System.Collections.Generic.Dictionary<Shared.Common.InputFormatType, IngenicoRbaInputFormat> inputFormats;
        protected readonly IngenicoPinPadReboot ingenicoPinPadReboot;
        protected IngenicoPinPadEmvConfig emvConfiguration;
        protected IngenicoPinPadIdle ingenicoPinPadIdle;
        protected TriPos.PinPads.Commands.IngenicoFormEntry ingenicoFormEntry;
        protected TriPos.PinPads.Commands.IChoiceFormEntry ingenicoPinPadChoiceInput;
        protected bool isResponseTimeout;

        /// <summary>
        /// Indicates whether this is contactless transaction or not
        /// </summary>
        protected bool ContactlessTransaction = false;

        /// <summary>
        /// Indicates whether this is an unattended transaction, false otherwise.
        /// </summary>
        protected bool isUnattended = false;

        // Delay in milliseconds after the card has been removed
        protected int DefaultDelay = 1000;

        protected string EmvTransactionInitiationMessageSuspendStepList = "";

        private bool IsPreReadTransaction = false;
        private bool IsEmvContactlessTransaction = false;
        private bool _isResumeEmvFlowToBeCalledLater = false;
        private bool _isAuthorizationConfirmedReceived;

        // PIN pad configuration ID that indicates the card swipe data encryption methodology
        protected const string ConfigIdCardDataEncryption = "0091_0001";

        // Value indicating that card data is limited to DUKPT encryption
        protected const string CardDataEncryptionTdesDukpt = "11";

        // Value indicating that card data is limited to ONGUARD SDE encryption
        protected const string CardDataEncryptionOnGuardSDE = "19";

        // '33.02.' is used to get (t2e), t2eWithPinBlock, and Amount
        protected const string EmvTrack2EquivalentDataMessage = "33.02.";

        // '33.03.' is used to get AuthorizationRequest (tlv)
        protected const string EmvAuthorizationRequest = "33.03.";

        // '33.05.' is used to get Authorization Confirmation
        protected const string EmvAuthorizationConfirmationResponse = "33.05.";

        // Code returned when the PIN entry is cancelled
        protected const string EmvPinEntryCancelCode = "CAN";

        private readonly Dictionary<TriPos.PinPads.Common.EmvResponseWithTagsType, string> GetEmvResponseWithTagsTypes = new Dictionary<TriPos.PinPads.Common.EmvResponseWithTagsType, string>
        {
            { TriPos.PinPads.Common.EmvResponseWithTagsType.Track2EquivalentData, EmvTrack2EquivalentDataMessage },
            { TriPos.PinPads.Common.EmvResponseWithTagsType.AuthorizationRequest, EmvAuthorizationRequest },
            { TriPos.PinPads.Common.EmvResponseWithTagsType.AuthorizationConfirmation, EmvAuthorizationConfirmationResponse }
        };

        // Status request values used to track the EMV flow and the chip card position.
        protected const int StatusRequestEmvFlowSuspendedIndex = 27;
        protected const int StatusRequestEmvFlowSuspendedValueLen = 1;
        protected const string StatusRequestEmvFlowSuspendedValue = "1";
        protected const string StatusRequestEmvCardRemovedValue = "R";
        protected const string StatusRequestEmvCardNotInsertedValue = "-";

        protected static readonly Shared.Common.TransactionType[] TransactionTypesThatRequireAuthorizationRequest = new[]
        {
            Shared.Common.TransactionType.Authorization,
            Shared.Common.TransactionType.AuthorizationCompletion,
            Shared.Common.TransactionType.Sale,
            Shared.Common.TransactionType.ReversalAuthorization,
            Shared.Common.TransactionType.ReversalAuthorizationCompletion
        };

        // The EMV Sale and AuthorizationCompletion contactless (QC-Tap) doesn't provide an
        // authorization response tag like other transactions (ex: C-Swipe).
        // As a result, the PIN pad can't process the EMV Sale via the "33.05." command.
        // That is, the transaction isn't performed.
        // Stand-alone contactless transactions must issue the "33.23." command instead,
        // however when using late resume the ProcessTransaction isn't the first command sent.
        protected static readonly Shared.Common.TransactionType[] TransactionTypesThatRequireEMVCompletionForStandAloneQC = new[]
        {
            Shared.Common.TransactionType.Sale,
            Shared.Common.TransactionType.AuthorizationCompletion
        };

        /// <summary>
        /// Ingenico Error Response Codes
        /// </summary>
        protected const string ErrorResponseCodeCardNotSupported = "CNSUP";
        protected const string ErrorResponseCodeCardRemoved = "CRPRE";
        protected const string ErrorResponseCodeCardDataInvalid = "CDIV";
        protected const string ErrorResponseCodeCardDataInvalidFallbackNotAllowed = "CDIVN";

        // Maximum character count of a multi option text area on the L7000
        private const int maxCharLimitMultiOptionTextAreatL7000 = 51;

        // Maximum character count of a multi option text area on the L5000
        private const int maxCharLimitMultiOptionTextAreatL5000 = 37;

        /// <summary>
        /// Initializes a new instance of the <see cref="IngenicoRbaPinPad"/> class.
        /// </summary>
        /// <param name="transport">Pinpad transport.</param>
        public IngenicoRbaPinPad(TriPos.PinPads.Transport.IPinPadTransport transport)
                : base(transport)
        {
            // Initialize must run first so that the capability defaults and transport event
            // handlers exist before the components below are built.
            this.Initialize();
            pinPadConfiguration = new IngenicoPinPadConfiguration(
                this.Transport,
                NonUserInputTimeout,
                RbaMaximumMessageLength);

            ingenicoPinPadReboot = new IngenicoPinPadReboot(this.Transport);
            ingenicoFormEntry = new TriPos.PinPads.Commands.IngenicoFormEntry(this.Transport);
            
            // The downloader shares the configuration, reboot and form-entry instances created
            // above, so those must be constructed before it.
            fileDownloader = new IngenicoPinPadFileDownloader(
                this.Transport,
                pinPadConfiguration,
                ingenicoPinPadReboot,
                ingenicoFormEntry);

            emvConfiguration = new IngenicoPinPadEmvConfig(this.Transport);
            pinPadReset = new TriPos.PinPads.Commands.Reset.IngenicoPinPadReset(this.Transport, ingenicoPinPadReboot);

            // The idle component receives IdleScreen as it is at construction time, which is
            // before any caller has set it.
            ingenicoPinPadIdle = new IngenicoPinPadIdle(ingenicoFormEntry, IdleScreen);
            ingenicoPinPadDisplay = new IngenicoPinPadDisplay(ingenicoFormEntry);
            this.GetIngenicoEMVTagResponse = new GetIngenicoEMVTagResponse(transport);
            ingenicoPinPadChoiceInput = new TriPos.PinPads.Commands.IngenicoRbaPinPadChoiceInput(ingenicoFormEntry, ingenicoPinPadDisplay);
        }

        /// <summary>
        /// Begin a transaction.
        /// </summary>
        public override void BeginTransaction()
        {
        }

        /// <summary>
        /// Gets and sets the GetIngenicoEMVTagResponse object.
        /// </summary>
        protected GetIngenicoEMVTagResponse GetIngenicoEMVTagResponse { get; set; }

        /// <summary>
        /// Sets the device type from the given device model.
        /// </summary>
        /// <param name="model">Raw device model</param>
        public void SetCloudDefaultValues(string model)
        {
            RbaTypeHelper rbaTypeHelper = new RbaTypeHelper();
            this.rbaType = rbaTypeHelper.GetRbaType(model);
        }

        /// <summary>
        /// Cancels the current transaction if any.
        /// </summary>
        /// <returns>A task that represents the asynchronous cancel transaction operation.</returns>
        public override async Task CancelTransactionAsync()
        {
            try
            {
                // Failure to wait for card removal is only logged, so the reset below still runs.
                await this.RemoveCardAsync().ConfigureAwait(false);
            }
            catch (Exception exc)
            {
                Log.Error("IngenicoRba or IngenicoUpp Remove Card Request ", exc);
            }

            await this.ResetAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the device's application version.  Can be overridden by subclasses to return
        /// inherited class where additional functionality is available.
        /// </summary>
        /// <param name="ApplicationVersion"></param>
        /// <returns></returns>
        public virtual ApplicationVersion GetApplicationVersion(string ApplicationVersion)
        {
            return new ApplicationVersion(ApplicationVersion);
        }

        /// <summary>
        /// Write a file to the PIN pad.
        ///
        /// The file must have a file name of 8 or fewer characters and an extension of 3 or fewer characters. <br/>
        /// </summary>
        /// <param name="filePutBeginningEventArgs">
        /// Provides a file name and overwrite preference.
        /// </param>
        public override async Task FilePutAsync(FilePutBeginningEventArgs filePutBeginningEventArgs)
        {
            if (filePutBeginningEventArgs == null)
            {
                // A null argument is treated as a request to continue, so a caller that passes no
                // event arguments still attempts the upload.
                filePutBeginningEventArgs = new FilePutBeginningEventArgs(BeginningEvents.BeginningEventAction.Continue);
            }
            if (filePutBeginningEventArgs.Action != BeginningEvents.BeginningEventAction.Continue)
            {
                // the point of sale's event handler used the event to cancel downloading the file
                return;
            }

            // the PIN pad only accepts 8.3 file names
            if (filePutBeginningEventArgs.File.Extension.Length > 4)
            {
                throw new PinPadException(Exceptions.PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP file put '" + filePutBeginningEventArgs.File.FullName + "' extension must be <= 3.");
            }
            // Name includes the extension, so subtracting the extension length leaves the base
            // name; for "RECEIPT1.TXT" that is 12 - 4 = 8, which is accepted.
            if (filePutBeginningEventArgs.File.Name.Length - filePutBeginningEventArgs.File.Extension.Length > 8)
            {
                throw new PinPadException(Exceptions.PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP file put '" + filePutBeginningEventArgs.File.FullName + "' name must be <= 8.");
            }
            if (!filePutBeginningEventArgs.File.Exists)
            {
                throw new PinPadException(Exceptions.PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP file put '" + filePutBeginningEventArgs.File.FullName + "' does not exist");
            }

            // Test if the file exists before writing it
            int exists = await this.FileExistAsync(filePutBeginningEventArgs.File.Name).ConfigureAwait(false);
            // FileExistAsync returns -1 when the file is absent, so any value of zero or more
            // means the file is already on the device, even a zero-byte one.
            if (exists >= 0 && !filePutBeginningEventArgs.Overwrite)
            {
                throw new PinPadException(Exceptions.PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP file put '" + filePutBeginningEventArgs.File.FullName + "' exists on PIN pad, but overwrite is false.");
            }

            // Write the 8.3 file to the PIN pad
            using (FileStream fileStream = filePutBeginningEventArgs.File.OpenRead())
            {
                await this.fileDownloader.FileWriteAsync(
                    filePutBeginningEventArgs.File.Name,
                    fileStream,
                    false,
                    string.Empty).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns whether a device inheriting from RbaPinPad is a UPP.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsUppDevice()
        {
            return false;
        }

        public virtual bool IsDevicePrintCapable(string model)
        {
            return false;
        }

        public override string GetSerialNumber()
        {
            string serialNumber = string.Empty;
            // This reads the unit data response synchronously; an empty string is returned when
            // the response is missing or shorter than "07.".
            byte[] rsp = this.WriteReadPacketAsync("07.", NonUserInputTimeout).GetAwaiter().GetResult();
            if (rsp == null || rsp.Length < "07.".Length)
            {
                return serialNumber;
            }

            string str = rsp.ToAsciiString();
            // split on the field separator (FS)
            string[] f = str.Split((byte)28, StringSplitOptions.None);
            if (f.Length >= 9)
            {
                // Field 13 of the FS-separated unit data holds the serial number, the same index
                // that the connection handler reads.
                serialNumber = f[13].Trim();
            }

            return serialNumber;
        }

        private decimal GetMaximumTipWithDecimalDigits()
        {
            // iPP320 and iCM122 allow a lower maximum tip than every other model.
            switch (this.rbaType)
            {
                case RbaType.iPP320:
                case RbaType.iCM122:
                    return 20.00M;
                default:
                    return 100.00M;
            }
        }

        /// <summary>
        /// Resets the pin pad to the idle screen.
        /// </summary>
        /// <returns>A task that represents the asynchronous reset operation.</returns>
        public override async Task ResetAsync()
        {
            // Leave the screen as it is while a card is inserted and its removal is not awaited.
            bool waitForCardToBeRemoved = this.WaitForCardToBeRemoved;
            // When removal is not awaited and a card is still inserted, the reset is skipped so
            // that the current screen stays visible.
            if (!waitForCardToBeRemoved && await this.IsCardInsertedAsync().ConfigureAwait(false))
            {
                return;
            }

            bool isCloud = EnvironmentUtility.IsCloud();

            // In the cloud, a non-empty idle message is enough to show the idle screen even when
            // the device is not configured.
            if (this.IsConfigured || (isCloud && !string.IsNullOrEmpty(this.IdleScreen?.Message)))
            {
                // In the cloud without a pending card removal, the offline message replaces the
                // soft reset before the idle screen is shown.
                if (isCloud && !this.WaitForCardToBeRemoved)
                {
                    await this.OfflineAsync().ConfigureAwait(false);
                }
                else
                {
                    await this.SoftResetAsync().ConfigureAwait(false);
                }

                await this.ingenicoPinPadIdle.GoIdleAsync(this.RequestGuid, this.IdleScreen).ConfigureAwait(false);
            }
            else
            {
                await this.OfflineAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reboots the PIN pad and returns the device to an idle state.
        /// </summary>
        /// <param name="waitForRestart">Flag indicating whether the software should wait for a reconnect with the PIN pad.</param>
        /// <returns>A task that represents the asynchronous software reboot operation.</returns>
        public override async Task RebootAsync(bool waitForRestart = true)
        {
            await this.ingenicoPinPadReboot.RebootAsync(
                waitForRestart,
                false,
                this.RequestGuid).ConfigureAwait(false);
        }

        /// <summary>
        /// Refreshes the current PIN pad screen with the configured idle screen.
        /// </summary>
        /// <returns>A task that represents the asynchronous idle screen refresh operation.</returns>
        public override async Task RefreshIdleScreenAsync()
        {
            await this.ResetAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the card from the PIN pad.
        /// </summary>
        public override async Task<bool> RemoveCardAsync()
        {
            if (WaitForCardToBeRemoved)
            {
                // send command to wait for card removal, wait for response
                var returnValue = await this.WaitForCardToBeRemovedAsync(this.UserInputTimeout, true).ConfigureAwait(false);
                // This fixed pause after removal gives the device time before the next command is
                // sent.
                await Task.Delay(DefaultDelay).ConfigureAwait(false);
                return returnValue;
            }

            // When card removal is not awaited, false is returned without sending anything to the
            // device.
            return false;
        }

        /// <summary>
        /// Default implementation
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        protected virtual string Handle09CardStatusResponse(byte[] response)
        {
            return string.Empty;
        }

        private async Task ErrorBeepAsync()
        {
            StringBuilder builder = new StringBuilder("51.");
            builder.Append("3"); // BeepType of 3 is failure
            builder.Append("3"); // BeepFormat of 3 is a tune
            await this.WriteReadPacketAsync(builder.ToString(), NonUserInputTimeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Waits asynchronously.  To Wait for a specified period of time.
        /// </summary>
        /// <param name="waitBeginningEventArgs">
        /// Provides the prompt to display during waiting.
        /// </param>
        public override async Task WaitAsync(WaitBeginningEventArgs waitBeginningEventArgs)
        {
            if (waitBeginningEventArgs == null)
            {
                waitBeginningEventArgs = new WaitBeginningEventArgs(BeginningEvents.BeginningEventAction.Continue);
            }

            List<UpdateTextItem> items = new List<UpdateTextItem>()
            {
                new UpdateTextItem { Id = "promptline1", Text = this.ingenicoPinPadDisplay.SpacesForInvalidCharacters(waitBeginningEventArgs.Prompt), Type = UpdateTextItem.ControlType.TextField }
            };

            // Form: msg.k3z, Wait
            await this.ingenicoFormEntry.FormEntryAsync("msg.k3z", items).ConfigureAwait(false);
        }

        public override Task ClearDisplayAsync()
        {
            // Clearing the display is not supported by this device
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends commands to close currently open form.
        /// </summary>
        public override async Task DisableFormAsync()
        {
            await this.WritePacketAsync("15.6").ConfigureAwait(false);
        }

        /// <summary>
        /// Sends commands to soft reset the device.
        /// </summary>
        /// <returns>A task that represents the asynchronous soft reset operation.</returns>
        public override async Task SoftResetAsync()
        {
            await this.WritePacketAsync("15.9").ConfigureAwait(false);
        }

        /// <summary>
        /// Displays a message
        /// </summary>
        /// <param name="request">the display text information</param>
        public override async Task DisplayAsync(Shared.Models.DisplayRequestDto request)
        {
            if (!CanDoDisplayText)
            {
                throw new NotImplementedException();
            }

            // An empty or null text is sent as a single space, which clears the label instead of
            // leaving old text on it.
            await this.ingenicoPinPadDisplay.DisplayTextAsync(string.IsNullOrEmpty(request.Text) ? ClearLabelTextString : request.Text, this.RequestGuid).ConfigureAwait(false);
        }

        /// <summary>
        /// Attempts a connection ping
        /// </summary>
        /// <returns>True for good connection, False if not</returns>
        protected override async Task<bool> CheckConnectionAsync()
        {
            try
            {
                // Any exception from this short ping, including a timeout, counts as a lost
                // connection.
                await this.WriteReadPacketAsync("11.", 6000).ConfigureAwait(false);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Initializes the class by setting default device capabilities and
        /// subscribing to the transport connection events.
        /// </summary>
        private void Initialize()
        {
            // Defaults set to true in ALL devices.
            // Capabilities may be changed again when the device connects.
            this.CanDoSwipedCardEntry = true;
            this.CanDoKeyedCardEntry = true;
            this.CanDoSecurityCodeEntry = false;
            this.CanDoPaymentTypeSelection = true;
            this.CanDoPinEntry = true;
            this.CanDoWantCashback = true;
            this.CanDoCashbackSelection = true;
            this.CanDoCashbackEntry = true;
            this.CanDoConvenienceFeeConfirmation = true;
            this.CanDoTipSelection = true;
            this.CanDoTipEntry = true;
            this.CanDoPostalCodeEntry = true;
            this.CanDoTotalConfirmation = true;
            this.CanDoSignatureEntry = false;
            this.CanDoSurchargeConfirmation = true;
            this.CanDoContactIccCardEntry = true;
            this.CanDoContactlessIccCardEntry = true;
            // This calls a virtual method from the constructor path, so a UPP subclass override is
            // already in effect here.
            this.CanDoContactlessMsdCardEntry = !this.IsUppDevice();
            this.CanDoSelection = true;
            this.CanDoYesNo = true;
            this.CanDoInputEntry = true;
            this.CanDoBarcodeRead = false;
            this.CanDoMultiAid = true;

            // Unsubscribing before subscribing keeps each handler attached only once if Initialize
            // runs more than once on the same transport.
            if (this.Transport != null)
            {
                this.Transport.PinPadConnected -= this.TransportOnPinPadConnected;
                this.Transport.PinPadConnected += this.TransportOnPinPadConnected;
                this.Transport.PinPadDisconnected -= this.TransportOnPinPadDisconnected;
                this.Transport.PinPadDisconnected += this.TransportOnPinPadDisconnected;
            }
        }

        /// <summary>
        /// Handles the device's attachment to the host system
        /// Collects Device Info
        /// Sets Flags
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void TransportOnPinPadConnected(object sender, EventArgs eventArgs)
        {
            try
            {
                // A null result means the device returned no usable unit data, so the connected
                // event is not raised.
                string[] f = this.UnitDataRequest();
                if (f == null)
                {
                    // No unit data available
                    return;
                }

                string model = f[1].Trim();
                string serialNumber = f[13].Trim();
                string appVersion = f[8].Trim();
                string modelVersion = f[7].Trim();
                string buildNumber = f[6].Trim();
                string vendorNumber = f[14].Trim();
                string pciVersion = string.Empty;

                // The PCI version field is optional; older responses stop before index 24, and
                // then the version stays empty.
                int pciVersionIndex = 24;
                bool isPciVersionAvailable = f.Length > pciVersionIndex;
                if (isPciVersionAvailable)
                {
                    // The default placeholder version is reported as empty rather than passed on
                    // as a real version.
                    pciVersion = f[pciVersionIndex].Trim() == DefaultPciVersion ? pciVersion : f[pciVersionIndex].Trim();
                }

                // These reported model names do not contain a matching RbaType name, so they are
                // mapped explicitly before the generic substring search.
                if (model == "iSMPc" || model == "iSMP4n")
                {
                    model = "iSMP4";
                    this.rbaType = RbaType.iSMP4;
                }
                else if (model == "Ingenico" || model == "TRD70313080A")
                {
                    model = "L3600";
                    this.rbaType = RbaType.L3600;
                }
                else
                {
                    // The first enum value whose name appears in the upper-cased model wins, so
                    // the order of the RbaType members decides which type is chosen when one name
                    // contains another. If nothing matches, rbaType keeps its previous value.
                    foreach (RbaType rt in System.Enum.GetValues(typeof(RbaType)))
                    {
                        if (model.ToUpper().Contains(rt.ToString().ToUpper()))
                        {
                            this.rbaType = rt;
                            break;
                        }
                    }
                }

                // The print capability is derived from the normalised model string, so the
                // mappings above must run first.
                this.CanDoPrint = this.IsDevicePrintCapable(model);

                if (this.IsUppDevice())
                {
                    TriPos.PinPads.Ingenico.UPPDevice.IngenicoUppApplicationVersion upp = new TriPos.PinPads.Ingenico.UPPDevice.IngenicoUppApplicationVersion(appVersion);
                    // Full refund is enabled for one specific 6.x build and for every major
                    // version 7 or later.
                    this.CanDoFullRefund = appVersion == "6.81.08-0002" || upp.MajorVersion >= 7;
                }

                if (this.rbaType == RbaType.iSC250 || this.rbaType == RbaType.iSC350 || this.rbaType == RbaType.iSC480 || this.rbaType == RbaType.L5000 || this.rbaType == RbaType.L7000 || this.rbaType == RbaType.M5000 || this.rbaType == RbaType.L8000)
                {
                    this.CanDoSignatureEntry = true;
                }

                #region UC285 GO unique capabilities

                // This block only switches capabilities off; it must run after the defaults from
                // Initialize and after the signature enablement above, or those would turn the
                // capabilities back on.
                if (this.rbaType == RbaType.iUC285 || this.rbaType == RbaType.S3000)
                {
                    // Turn off functionality not supported on UC285/S3000 device
                    this.CanDoCashbackEntry = false;
                    this.CanDoCashbackSelection = false;
                    this.CanDoSignatureEntry = false;
                    this.CanDoTipEntry = false;
                    this.CanDoTipSelection = false;
                    this.CanDoInputEntry = false;
                    this.CanDoKeyedCardEntry = false;

                    // The total, fee and surcharge confirmations and Yes/No stay enabled on S3000,
                    // and are disabled only on iUC285.
                    if (this.rbaType == RbaType.iUC285)
                    {
                        this.CanDoTotalConfirmation = false;
                        this.CanDoConvenienceFeeConfirmation = false;
                        this.CanDoSurchargeConfirmation = false;
                        this.CanDoYesNo = false;
                    }

                    this.CanDoPaymentTypeSelection = false;
                    this.CanDoPinEntry = false;
                    this.CanDoPostalCodeEntry = false;
                    this.CanDoSecurityCodeEntry = false;
                    this.CanDoSelection = false;
                    this.CanDoWantCashback = false;
                }

                #endregion

                this.SetDisplayTextCapability(model);

                if (this.rbaType.Equals(RbaType.iSMP4))
                {
                    // the device can be in non barcode mode, in such case the barcode read capability is false
                    // configuration ID 15_1 bar code triggering, value 2 enables bar code reading
                    string emvEntryConfigPath = "15_1";
                    // A configuration value other than "2" leaves barcode reading off. The
                    // synchronous .Result blocks the connection handler until the device answers.
                    this.CanDoBarcodeRead = (pinPadConfiguration.GetConfigurationAsync(emvEntryConfigPath).Result == "2");
                }
                if(this.rbaType == RbaType.S4000)
                {
                    this.CanDoTipEntry = false;
                    this.CanDoTipSelection = false;
                    this.CanDoSignatureEntry = false;
                    this.CanDoCashbackSelection = false;
                    this.CanDoCashbackEntry = false;
                    this.CanDoWantCashback = false;
                    // The existing choice input is wrapped, not replaced, so the S4000 behaviour
                    // builds on the default implementation.
                    this.ingenicoPinPadChoiceInput = new TriPos.PinPads.Ingenico.UPPDevice.IngenicoS4000PinPadChoiceInput(this.ingenicoPinPadChoiceInput, this.ingenicoPinPadDisplay);
                }
                // The device is reset to idle before the connected event is raised, so the point
                // of sale only sees a device that is already idle.
                this.ResetAsync().GetAwaiter().GetResult();

                PinPadConnectedEventArgs e = new TriPos.PinPads.Transport.PinPadConnectedEventArgs(model, serialNumber, appVersion, modelVersion, buildNumber, vendorNumber, pciVersion);

                if (this.rbaType == RbaType.L3000 || this.rbaType == RbaType.L3600 || this.rbaType == RbaType.L5000 || this.rbaType == RbaType.L7000 || this.rbaType == RbaType.LK2500 || this.rbaType == RbaType.M5000)
                {
                    // Multi-language support is true only when the configured language count is
                    // exactly "3".
                    this.IsMultiLanguageSupported = this.pinPadConfiguration.GetConfigurationAsync(ConfigLanguageCount).Result == "3";
                }

                // Activate this PIN pad object for use
                this.OnPinPadConnected(e);
            }
            catch (Exception exc)
            {
                Log.Error("IngenicoRBA or IngenicoUPP connection event", exc);
                this.OnPinPadConnectionError();
            }
        }

        /// <summary>
        /// Set's display text capabilities based on the device model.
        /// Can be overridden by derived classes.
        /// </summary>
        /// <param name="model"></param>
        public virtual void SetDisplayTextCapability(string model)
        {
            // determined by PIN Pad
            // Devices that inherit from RbaPinPad need to set their display capabilities
        }

        /// <summary>
        /// Allows a subclass to set the CanDoDisplayText flag.
        /// 
        /// This controls whether DisplayAsync displays the text or throws a NotImplementedException.
        /// </summary>
        /// <param name="canDoDispalyText"></param>
        protected void SetCanDoDisplayText(bool canDoDispalyText)
        {
            this.CanDoDisplayText = canDoDispalyText;
        }

        /// <summary>
        /// Executes the Unit Data command, retrying once when the response has too few fields.
        /// </summary>
        /// <returns>An array of strings representing the Unit Data response element string split by FS</returns>
        private string[] UnitDataRequest()
        {
            bool isRetry = false;
            // The loop runs at most twice: a short response is retried once after a one-second
            // pause, and the second short response throws. A null or truncated packet returns null
            // immediately, without a retry.
            while (true)
            {
                byte[] rsp = this.WriteReadPacketAsync("07.", UnitDataInputTimeout).GetAwaiter().GetResult();
                if (rsp == null || rsp.Length < "07.".Length)
                {
                    Log.Error("IngenicoRBA or IngenicoUPP 07. response rsp=" + (rsp != null ? rsp.Length.ToString() : "<null>"));
                    return null;
                }

                string str = rsp.ToAsciiString();

                string[] f = str.Split((byte)28, StringSplitOptions.None);
                // A response with nine or more FS-separated fields is returned as it is; callers
                // index into it by position.
                if (f.Length >= 9)
                {
                    return f;
                }

                string errMsg = "IngenicoRBA or IngenicoUPP 07. error response fields f=" + f.Length.ToString() + ".  response = " + str;
                if (isRetry)
                {
                    throw new PinPadException(Exceptions.PinPadErrorCode.Error, errMsg);
                }

                Log.Info("Retrying 07.");
                Thread.Sleep(1000);
                Log.Error(errMsg);
                isRetry = true;
            }
        }

        /// <summary>
        /// Handles a device's detachment from the host system by notifying the POS Application.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void TransportOnPinPadDisconnected(object sender, EventArgs eventArgs)
        {
            PinPadDisconnectedEventArgs e = new PinPadDisconnectedEventArgs();
            this.OnPinPadDisconnected(e);
        }

        protected async Task OfflineAsync()
        {
            var offlineMessage = new TriPos.PinPads.Ingenico.Messages.OfflineMessage(this.Transport);
            // The offline message uses a fixed timeout of five seconds.
            await offlineMessage.Send(5000).ConfigureAwait(false);
        }

        /// <summary>
        /// Retrieves the value of the given variable with the 29. command.
        /// </summary>
        /// <param name="variable">The variable's number, sent as six decimal digits.</param>
        /// <returns>The variable's value or an empty string, (never null).</returns>
        private async Task<string> GetVariableAsync(int variable)
        {
            StringBuilder builder = new StringBuilder("29.");
            builder.Append("00");

            // The variable number is zero-padded to six digits; 42 is sent as "000042".
            builder.AppendFormat("{0:D6}", variable);

            byte[] rsp = await this.WriteReadPacketAsync(builder.ToString(), NonUserInputTimeout).ConfigureAwait(false);
            if (rsp == null)
            {
                throw new PinPadException(Exceptions.PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 29. response is null");
            }

            // At least one character must follow "29." so that the status character can be read by
            // the Substring below.
            if (rsp.Length < "29.".Length + 1)
            {
                throw new PinPadException(Exceptions.PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 29. response len=" + rsp.Length.ToString());
            }

            string response = rsp.ToAsciiString();
            if (!response.StartsWith("29."))
            {
                throw new PinPadException(Exceptions.PinPadErrorCode.Error, ErrorMessages.InvalidResponse + " : IngenicoRBA or IngenicoUPP 29. response type=" + response.Substring(0, "29.".Length));
            }

            string s = response.Substring("29.".Length, 1);
            // Only statuses "2" and "6" are accepted; any other status character is reported as an
            // error with the status included in the message.
            if (s != "2" && s != "6")
            {
                throw new PinPadException(Exceptions.PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 29. response error s=" + s);
            }

            // Status "2" carries the value after the fixed 11-character header: "29." (3), status
            // (1), "00" (2) and the six-digit variable number (6), minus one for the zero-based
            // index. Status "6" yields an empty string, so this method never returns null.
            return s == "2" ? response.Substring(11) : string.Empty;
        }

        private async Task<int> FileExistAsync(string fileName)
        {
            StringBuilder builder = new StringBuilder("63.");

            const string hostUserPath = "/HOST/";
            // File names are looked up under the host user path in upper case, so the check does
            // not depend on the case of the local file name.
            builder.Append(hostUserPath + fileName.ToUpper());

            byte[] rsp = await this.WriteReadPacketAsync(builder.ToString(), NonUserInputTimeout).ConfigureAwait(false);
            if (rsp == null)
            {
                throw new PinPadException(Exceptions.PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 63. response is null");
            }

            if (rsp.Length < "63.".Length + 1)
            {
                throw new PinPadException(Exceptions.PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 63. response len=" + rsp.Length.ToString());
            }

            string response = rsp.ToAsciiString();
            // The single character after "63." is the status; only "0" is followed by a size, and
            // every other status leaves the result at -1.
            string s = response.Substring("63.".Length, 1);
            int size = -1;
            if (s == "0")
            {
                string hexSize = response.Substring("63.".Length + 1);
                size = int.Parse(hexSize);
            }

            return size;
        }

        /// <summary>
        /// Queues packets received asynchronously from the device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void TransportOnAsynchronousPacketReceived(object sender, byte[] e)
        {
            // Packets that arrive outside a request/response exchange are queued here for later
            // processing.
            this.AsynchronousReceivedPackets.Enqueue(e);
        }

        protected Queue<byte[]> AsynchronousReceivedPackets = new Queue<byte[]>();

        /// <summary>
        /// Reads the next response packet.
        /// </summary>
        /// <param name="timeout">In milliseconds.</param>
        /// <returns></returns>
        protected virtual async Task<byte[]> GetResponsePacket(int timeout)
        {
            byte[] packet;
            packet = await this.ReadPacketAsync(timeout, true).ConfigureAwait(false);

            return packet;
        }
        protected virtual async Task Catch09CardStatusResponse()
        {
            await Task.FromResult(0);
        }

        public override async Task SetLanguage(Shared.Common.LanguageCode language)
        {
            // Language selection is not supported by default.
            await Task.CompletedTask;
        }

        public override async Task SetEmvTDataToResumeEmvAsync()
        {
            // We just return because resume EMV operations are already taken care of at the EmvLateResumeAsync method
            await Task.CompletedTask;
        }

        public override Task<Shared.Models.FleetDto> GetFleetPromptsAsync(List<Shared.Common.SupportedFleetPrompts> fleetPromptList)
        {
            throw new NotSupportedException();
        }
    }
}
