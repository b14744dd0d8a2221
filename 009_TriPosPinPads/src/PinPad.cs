/*
 * Holds the device-independent core that concrete PIN pad drivers build on: the abstract prompt,
 * EMV and device operations each driver implements, the capability flags and version strings
 * drivers fill in, and shared packet helpers. All reads and writes go through the Transport given
 * to the constructor, and the "WithChecks" variants run each reply through PacketValidator before
 * callers see it. Connection state lives in a private flag that the connect, disconnect and error
 * handlers and both connection checks update. IsConnected and IsConfigured ignore their flags and
 * report true whenever the cloud environment is detected. GetInputAsync has the driver reload its
 * input prompts before each lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TriPos.Api.Exceptions;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Resources;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads
{
    public abstract class PinPad : IPinPad
    {
        private const string InputFeatureIsNotSupportedForThisPinPad =  "Input feature is not supported for this PIN pad.";
        private const string InvalidInputPromptType = "Invalid input prompt type : ";
        protected const string ScrollingDisplayIsNotSupported = "Scrolling display is not supported for the ";

        /// <summary>
        /// Backing flag for IsConnected. OnPinPadConnected, OnPinPadDisconnected, both connection
        /// checks and the protected setter write it, but the getter ignores it in the cloud.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Backing flag for IsConfigured, written only through its public setter and likewise
        /// ignored by the getter in the cloud.
        /// </summary>
        private bool _isConfigured;
        protected readonly IPacketValidator PacketValidator;
        /// <summary>
        /// Built in the constructor over the transport passed there; assigning Transport later does
        /// not rebuild this handler.
        /// </summary>
        protected readonly IRequestHandler RequestHandler;
        protected IPinPadReset pinPadReset;

        public Guid RequestGuid { get; set; }

        public IPinPadTransport Transport { get; set; }

        public abstract PinPadType Type { get; }

        public abstract void BeginTransaction();
        public abstract Task CancelTransactionAsync();

        public abstract Task ConfigureAsync(
            ConfigurationEvent configurationBeginningEventArgs);

        public abstract Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(
            ContinueEmvTransactionBeginningEventArgs continueEmvTransactionBeginningEventArgs,
            GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs);

        public abstract Task FilePutAsync(
            FilePutBeginningEventArgs filePutBeginningEventArgs);

        public abstract Task<FinalizedTransactionData> FinalizeTransactionAsync(
            FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs,
            GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs);

        public abstract Task<CardData> GetCardEntryAsync(
            GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs);

        public abstract Task<decimal> GetCashbackEntryAsync(
            GetCashbackEntryBeginningEventArgs getCashbackEntryBeginningEventArgs);

        public abstract Task<decimal> GetCashbackSelectionAsync(
            GetCashbackSelectionBeginningEventArgs getCashbackSelectionBeginningEventArgs);

        public abstract Task<PaymentType> GetPaymentTypeSelectionAsync(
            GetPaymentTypeSelectionBeginningEventArgs getPaymentTypeSelectionBeginningEventArgs);

        public abstract Task<PinData> GetPinEntryAsync(
            GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs);

        public abstract Task<string> GetPostalCodeEntryAsync(
            GetPostalCodeEntryBeginningEventArgs getPostalCodeEntryBeginningEventArgs);

        public abstract Task<TlvCollection> GetRequiredEmvTagsAsync(
            GetRequiredEmvTagsBeginningEventArgs getRequiredEmvTagsBeginningEventArgs);

        public abstract Task<SecurityCodeData> GetSecurityCodeEntryAsync(
            GetSecurityCodeEntryBeginningEventArgs getSecurityCodeEntryBeginningEventArgs);

        public abstract Task<int> GetSelectionAsync(GetSelectionBeginningEventArgs
            getSelectionBeginningEventArgs);

        public abstract Task<int> GetSelectionTextAsync(GetSelectionTextRequestDto request);
        
        public abstract Task<SignatureData> GetSignatureEntryAsync(
            GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs);

        public abstract Task RestoreAndClearStateEmvFlow(bool isApproved, TransactionType transactionType,
            TransactionDataEntryModeDto transactionDataEntryMode = default(TransactionDataEntryModeDto));
        public abstract Task<decimal> GetTipEntryAsync(
            GetTipEntryBeginningEventArgs getTipEntryBeginningEventArgs);

        public abstract Task<decimal> GetTipSelectionAsync(
            GetTipSelectionBeginningEventArgs getTipSelectionBeginningEventArgs);

        public abstract Task<bool> GetTotalConfirmationAsync(
            GetTotalConfirmationBeginningEventArgs getTotalConfirmationBeginningEventArgs);

        public abstract Task<int> GetDCCConfirmationAsync(GetDCCConfirmationBeginningEventArgs getDCCConfirmationBeginningEventArgs);

        public abstract Task<bool> GetWantCashbackAsync(
            GetWantCashbackBeginningEventArgs getWantCashbackBeginningEventArgs);

        public abstract Task<bool> GetYesNoAsync(
            GetYesNoBeginningEventArgs getYesNoBeginningEventArgs);

        public abstract Task DisplayAsync(DisplayRequestDto request);

        #region events

        public event EventHandler<PinPadConnectedEventArgs> PinPadConnected;
        public event EventHandler<EventArgs> PinPadConnectionError;

        /// <summary>
        /// Only PinPadConnected subscribers are dropped here; PinPadConnectionError keeps its
        /// handlers.
        /// </summary>
        protected void ClearAllEventHandlers()
        {
            PinPadConnected = null;
        }

        #endregion

        public string ApplicationVersion { get; set; }
        public bool CanDoPrint { get; set; }
        public bool CanDoBarcodeRead { get; set; }

        public bool CanDoCashbackEntry { get; protected set; }

        public bool CanDoCashbackSelection { get; protected set; }

        public bool CanDoContactIccCardEntry { get; protected set; }

        public bool CanDoContactlessIccCardEntry { get; protected set; }

        public bool CanDoContactlessMsdCardEntry { get; protected set; }

        public bool CanDoContactlessEmvCardEntry { get; protected set; }

        public bool CanDoConvenienceFeeConfirmation { get; protected set; }

        public bool CanDoKeyedCardEntry { get; protected set; }

        public bool CanDoPaymentTypeSelection { get; protected set; }

        public bool CanDoPinEntry { get; protected set; }

        public bool CanDoPostalCodeEntry { get; protected set; }

        public bool CanDoSecurityCodeEntry { get; protected set; }

        public bool CanDoSelection { get; protected set; }

        public bool CanDoSignatureEntry { get; set; }

        public bool CanDoSurchargeConfirmation { get; protected set; }

        public bool CanDoSwipedCardEntry { get; protected set; }

        public bool CanDoTipEntry { get; protected set; }

        public bool CanDoTipSelection { get; protected set; }

        public bool CanDoTotalConfirmation { get; protected set; }

        public bool CanDoWantCashback { get; protected set; }

        public bool CanDoYesNo { get; protected set; }

        public bool CanDoInputEntry { get; protected set; }

        public bool CanDoMultiLineDisplay { get; protected set; }

        public bool CanDoMultiAid { get; protected set; }

        public bool CanDoDisplayText { get; set; }

        public bool CanDoFullRefund { get; set; }

        public string EmvKernelVersion { get; protected set; }

        public string ContactlessEmvKernelVersionVisa { get; protected set; }

        public string ContactlessEmvKernelVersionMastercard { get; protected set; }

        public string ContactlessEmvKernelVersionAmex { get; protected set; }

        public string ContactlessEmvKernelVersionDiscover { get; protected set; }

        public string ContactlessEmvKernelVersionInterac { get; protected set; }

        public string ContactlessEmvKernelVersionJCB { get; protected set; }

        public string ContactlessEmvKernelVersionUnionPay { get; protected set; }

        public string PciVersion { get; set; }

        public bool IsMultiLanguageSupported { get; set; }

        public bool UpdateLaneRequest { get; set; }

        /// <summary>
        /// In the cloud this always reads true, so StopConnection or a failed connection check
        /// cannot make it false there; elsewhere it mirrors _isConnected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (EnvironmentUtility.IsCloud())
                {
                    return true;
                }
                return _isConnected;
            }
            protected set { _isConnected = value; }
        }

        protected bool IsDebitSupported { get; set; }

        protected bool IsDebitRefundSupported { get; set; }

        public string Model { get; set; }
        public bool IsDisplayCustomAidScreen { get; set; }
        public string OperatingSystemVersion { get; protected set; }

        public virtual PrintFormat PrintFormat => PrintFormat.Line;
        public string SecurityVersion { get; protected set; }
        public string SerialNumber { get; set; }
        protected int PreferredAid { get; set; }

        public PinPadPromptMessagesLocalized PinPadPromptMessagesLocalized { get; set; }

        public bool WaitForCardToBeRemoved { get; set; }
        
        public CultureInfo CultureInfo { get; set; }

        public CancellationTokenSource TokenSource { get; set; }
        
        public bool IsStandAloneQuickChip { get; set; }

        /// <summary>
        /// Filled by the driver's LoadInputPrompts, which GetInputAsync calls on every request
        /// before looking a prompt up by type.
        /// </summary>
        protected Dictionary<InputPromptType, Prompt> InputPrompts { get; set; }
 
        /// <summary>
        /// Creates a fresh validator and request handler for each PIN pad and wraps the same
        /// transport in both the handler and the Transport property. Waiting for card removal is on
        /// by default.
        /// </summary>
        protected PinPad(IPinPadTransport transport)
        {
            PacketValidator = new PacketValidator();
            RequestHandler = new RequestHandler(transport);
            Transport = transport;
            WaitForCardToBeRemoved = true;
        }
        
        /// <summary>
        /// Use to retrieve the serial number from the pin pad.
        /// </summary>
        /// <returns>Returns the serial number or null if the serial number could not be determined.</returns>
        public virtual string GetSerialNumber()
        {
            return null;
        }

        /// <summary>
        /// Cuts the request in place to what the device can show. For example, five amounts with
        /// maximumTipSelections 3 log a warning and keep the first three; three or fewer amounts
        /// are left untouched.
        /// </summary>
        protected void TrimTipSelections(GetTipSelectionBeginningEventArgs getTipSelectionBeginningEventArgs, int maximumTipSelections)
        {
            if (getTipSelectionBeginningEventArgs.Amounts != null && getTipSelectionBeginningEventArgs.Amounts.Length > maximumTipSelections)
            {
                Log.Warn(string.Format("There are {0} tip amounts defined, but the PIN pad can only support {1} different amounts.",
                    getTipSelectionBeginningEventArgs.Amounts.Length, maximumTipSelections), RequestGuid);
                getTipSelectionBeginningEventArgs.Amounts =
                    TrimSelectionList(getTipSelectionBeginningEventArgs.Amounts, maximumTipSelections);
            }
            // Any non-empty percentage list is replaced by a copy of at most maximumTipSelections
            // entries, with no warning logged. A shorter list comes back as an equal copy.
            if (getTipSelectionBeginningEventArgs.Percentages != null && getTipSelectionBeginningEventArgs.Percentages.Length > 0)
            {
                getTipSelectionBeginningEventArgs.Percentages =
                    TrimSelectionList(getTipSelectionBeginningEventArgs.Percentages, maximumTipSelections);
            }
        }

        /// <summary>
        /// Copies the leading entries into a new array of length min(max, selections.Length). For
        /// example, max 3 with [5, 10] gives a new two-element array and [5, 10, 15, 20] gives [5,
        /// 10, 15]. The source array is not modified, and selections must not be null.
        /// </summary>
        protected T[] TrimSelectionList<T>(T[] selections, int max)
        {
            var finalLength = Math.Min(max, selections.Length);
            var newSelections = new T[finalLength];
            for (int i = 0; i < finalLength; i++)
            {
                newSelections[i] = selections[i];
            }
            return newSelections;
        }

        public virtual Task<string> GetInputAsync(InputRequestDto request)
        {
            // Refuses up front when the driver has not enabled input entry, before any prompts are
            // loaded.
            if (!CanDoInputEntry)
            {
                throw new PinPadNotSupportedException(InputFeatureIsNotSupportedForThisPinPad);
            }

            // Prompts are reloaded for each request, with the driver's isCanada flag set only when
            // the processor is Fortis, so the set can differ between calls.
            LoadInputPrompts(request.Processor == ProcessorName.Fortis);
            // A missing key and a key mapped to a null prompt end the same way, in
            // InvalidPromptTypeException naming the requested type.
            var prompt = InputPrompts.ContainsKey(request.PromptType) ? InputPrompts[request.PromptType] : null;
            if (prompt == null)
            {
                throw new InvalidPromptTypeException(
                    InvalidInputPromptType + request.PromptType);
            }

            // Hands the resolved prompt and the optional format type to the driver's own overload.
            return GetInputAsync(prompt, request.FormatType);
        }

        protected abstract Task<bool> CheckConnectionAsync();

        protected abstract void LoadInputPrompts(bool isCanada = false);

        protected abstract Task<string> GetInputAsync(Prompt prompt, InputFormatType? formatType);

        /// <summary>
        /// Drivers without scrolling support keep this version, which always throws with the
        /// current Model in the message; with no model known, the text ends in " ." after the
        /// prefix.
        /// </summary>
        public virtual Task DisplayAsync(ScrollingDisplayData scrollingData)
        {
             throw new PinPadNotSupportedException(ScrollingDisplayIsNotSupported + Model + ".");
        }

        /// <summary>
        /// Start the connection to the pin pad.
        /// After the connection is completed the event queue is started.
        /// This must be called before running any other methods on the pin pad. 
        /// </summary>
        public bool StartConnection()
        {
            // Returns the flag as it stands right after Connect. Off cloud that is true only if
            // _isConnected was already set, for example by OnPinPadConnected; in the cloud it is
            // always true.
            Transport.Connect();
            
            return IsConnected;
        }

        /// <summary>
        /// End the connection to the pin pad.
        /// Any pending requests are cancelled.
        /// </summary>
        public virtual void StopConnection()
        {
            // A null Transport is skipped, but the connected flag is still cleared.
            Transport?.StopConnection();
            IsConnected = false;
        }

        public bool IsConfigured
        {
            get
            {
                // As with IsConnected, the cloud check wins over the stored flag, so setting false
                // has no visible effect there.
                if (EnvironmentUtility.IsCloud())
                {
                    return true;
                }
                return _isConfigured;
            }
            set { _isConfigured = value; }
        }

        public void ResetPinPad()
        {
            Log.Debug("Resetting PIN pad.", RequestGuid);
        }

        /// <summary>
        /// Display a message on the PIN pad.
        /// </summary>
        /// <param name="message">The text to display. Only the first eight characters may display on older PIN pads.</param>
        public Task ShowPinPadMessageAsync(string message)
        {
            // The message is shown by sending a Continue wait request carrying it as the prompt
            // through the driver's WaitAsync.
            var waitBeginningEventArgs = new WaitBeginningEventArgs(BeginningEventAction.Continue)
            {
                Prompt = message
            };
            return WaitAsync(waitBeginningEventArgs);
        }

        public async Task CheckConnectionAfterExceptionAsync()
        {
            // Writes the field directly rather than using the protected setter. This differs from
            // CheckPinPadConnectionAsync only in its log text.
            _isConnected = await CheckConnectionAsync().ConfigureAwait(false);
            Log.Debug($"Exception occurred, is PIN pad connected?[{_isConnected}]", RequestGuid);
        }

        public async Task CheckPinPadConnectionAsync()
        {
            // Whatever the driver's CheckConnectionAsync reports replaces the stored flag, whether
            // it was true or false before.
            _isConnected = await CheckConnectionAsync().ConfigureAwait(false);
            Log.Debug($"Checking PIN pad connection. Connected? [{_isConnected}]", RequestGuid);
        }

        protected void OnPinPadConnected(PinPadConnectedEventArgs pinPadConnectedEventArgs)
        {
            // Copies the device identity and versions from the event before anything else, so
            // logging and handlers see the new values.
            Model = pinPadConnectedEventArgs.Model;
            SerialNumber = pinPadConnectedEventArgs.SerialNumber;
            ApplicationVersion = pinPadConnectedEventArgs.ApplicationVersion;
            OperatingSystemVersion = pinPadConnectedEventArgs.OperatingSystemVersion;
            SecurityVersion = pinPadConnectedEventArgs.SecurityVersion;
            EmvKernelVersion = pinPadConnectedEventArgs.EmvKernelVersion;
            PciVersion = pinPadConnectedEventArgs.PciVersion;
            // The report is built only when debug logging is enabled, which avoids the string work
            // otherwise.
            if (Log.Logger.IsDebugEnabled)
            {
                var sb = new StringBuilder();
                sb.AppendLine("---EMV Configuration Report Info---");
                sb.AppendLine("---Model: " + Model);
                sb.AppendLine("---Serial Number: " + SerialNumber);
                sb.AppendLine("---Application Version: " + ApplicationVersion);
                sb.AppendLine("---Operating System Version: " + OperatingSystemVersion);
                sb.AppendLine("---Security Version: " + SecurityVersion);
                sb.AppendLine("---EMV Kernel Version: " + EmvKernelVersion);
                sb.AppendLine("---PCI Version: " + PciVersion);
                sb.AppendLine("---End EMV Configuration Report Info---");
                Log.Debug(sb.ToString(), RequestGuid);
            }
            // The flag is set before PinPadConnected is raised, so handlers that query IsConnected
            // already see true.
            _isConnected = true;
            PinPadConnected?.Invoke(this, pinPadConnectedEventArgs);
        }
        
        protected void OnPinPadDisconnected(PinPadDisconnectedEventArgs pinPadDisconnectedEventArgs)
        {
            // Model, the application, operating system, security and EMV kernel versions become
            // null and the flag is cleared; SerialNumber and PciVersion keep their values and no
            // event is raised.
            Model = null;
            ApplicationVersion = null;
            OperatingSystemVersion = null;
            SecurityVersion = null;
            EmvKernelVersion = null;
            _isConnected = false;
        }

        protected void OnPinPadConnectionError()
        {
            // Goes through the protected setter, which writes the same _isConnected flag.
            IsConnected = false;
            // Handlers are started through the delegate's BeginInvoke with null event arguments
            // and no callback, so they receive a null EventArgs.
            PinPadConnectionError?.BeginInvoke(this, null, null, null);
        }

        protected bool IsTcpIp()
        {
            // Matches only when the transport reports exactly SmartTcpClientTransport as its type;
            // any other TransportType gives false.
            return Transport.TransportType == typeof(SmartTcpClientTransport);
        }

        /// <summary>
        /// Read a packet from the PIN pad and optionally send an acknowledgement.
        /// </summary>
        /// <param name="readTimeout">Number of milliseconds that the method should wait for an incoming packet before it stops waiting.</param>
        /// <param name="sendAck">If true, an acknowledgement will be sent back to the PIN pad.</param>
        /// <returns>The data read from the packet</returns>
        public Task<byte[]> ReadPacketAsync(int readTimeout, bool sendAck = true)
        {
            // By default each packet read is acknowledged back to the device; pass sendAck false
            // to read without replying.
            return Transport.ReadPacketAsync(readTimeout, sendAck);
        }
        
        protected Task WritePacketAsync(string packet)
        {
            return Transport.WritePacketAsync(packet);
        }

        public Task WritePacketAsync(byte[] packet, bool waitForAck = true)
        {
            return Transport.WritePacketAsync(packet, waitForAck);
        }

        protected Task<byte[]> WriteReadPacketAsync(byte[] packet, int readTimeout)
        {
            return Transport.WriteReadPacketAsync(packet, readTimeout);
        }

        protected Task<byte[]> WriteReadPacketAsync(string packet, int readTimeout)
        {
            // The string packet is sent as ASCII bytes, so characters outside ASCII do not reach
            // the device unchanged.
            return WriteReadPacketAsync(Encoding.ASCII.GetBytes(packet), readTimeout);
        }

        /// <summary>
        /// Keeps reading until a reply starts with one of expectedResponses, which lets unrelated
        /// packets that arrive first be skipped. For example, with maxReadTries 3 and expected "A",
        /// replies "X", "Y", "A" return the third one, while replies that never match end in null.
        /// </summary>
        protected async Task<byte[]> WriteReadPacketAsync(string packet, int readTimeout, int maxReadTries,
            string[] expectedResponses)
        {
            var response = await WriteReadPacketAsync(Encoding.ASCII.GetBytes(packet), readTimeout);
            int tries = 0;
            while (tries < maxReadTries)    
            {
                // A null response is treated as a non-match, so a read that gave nothing just
                // moves on to the next read.
                if (response != null && response.Length >= 0)
                {
                    var responseString = response.ToAsciiString();
                    if (expectedResponses.Any(r => responseString.StartsWith(r)))
                    {
                        return response;
                    }
                }

                // Inside the loop this test is always true, so a new packet is read after every
                // non-matching check.
                if (tries <= maxReadTries - 1)
                {
                    // ReSharper disable once MethodSupportsCancellation
                    response = await ReadPacketAsync(readTimeout);
                }
                tries++;
            }
            // Null is returned when nothing matched within maxReadTries checks; with maxReadTries
            // 0 the first reply is never examined.
            return null;
        }

        protected async Task<string[]> WriteReadPacketFieldsWithChecksAsync(string packet,
            int readTimeout, int? minByteLength = null, int? minFieldsLength = null)
        {

            // A null minByteLength is passed on as 0 for the length check.
            var response = await WriteReadPacketStringWithChecksAsync(packet, readTimeout, minByteLength??0).ConfigureAwait(false); 
            // The reply is split on ASCII 28, the file separator. Empty fields are kept, so field
            // positions stay aligned with the protocol layout.
            var responseFields = response.Split((byte)28, StringSplitOptions.None); 
            // The text before the first separator in the request, typically the message
            // identifier, is passed to the validator together with the reply fields and the
            // optional minimum field count.
            var expectedFs = packet.Split(PinPadTransport.StringFs, StringSplitOptions.None).FirstOrDefault(); 

            PacketValidator.ValidateResponseFieldsLength(responseFields, expectedFs, minFieldsLength); 

            return responseFields;
        }

        protected async Task<string> WriteReadPacketStringWithChecksAsync(string packet, int readTimeout, int minLength)
        {
            // Length checks run on the raw bytes before the reply is turned into an ASCII string.
            var response = await WriteReadPacketWithChecksAsync(packet, readTimeout, minLength).ConfigureAwait(false);
            var responseString = response.ToAsciiString();
            return responseString;
        }

        protected async Task<byte[]> WriteReadPacketWithChecksAsync(string packet, int readTimeout, int? minLength = null)
        {
            var response = await Transport.WriteReadPacketAsync(packet, readTimeout).ConfigureAwait(false);
            // The validator is given the request packet along with the reply and optional minimum
            // length; if it rejects the reply, the caller gets no response from this method.
            PacketValidator.ValidateResponseLength(response, packet, minLength);
            return response;
        }

        public abstract Task SetRebootTimeAsync(TimeSpan rebootTime, bool waitForReboot = true);

        public abstract Task SetRebootTimeAsync(IPinPadReset reset, TimeSpan rebootTime, bool waitForReboot = true);

        public abstract Task<TimeSpan> GetRebootTimeAsync();
        public abstract Task<TriPos.Shared.Models.FleetDto> GetFleetPromptsAsync(List<SupportedFleetPrompts> fleetPromptList);
        public abstract Task<string> GetFleetPDSeqNumberAsync(bool isFleetEnabled = false);

        public abstract Task<bool> IsCardInsertedAsync();
        public abstract Task<bool> WaitForCardToBeRemovedAsync(int timeout, bool beep = true);
        public abstract Task<bool> CheckIfACardIsInsertedAsync();
        public abstract Task<bool> WaitToRemoveCardAsync();
        public abstract Task SetLanguage(LanguageCode language);
        public abstract Task SoftResetAsync();
        public abstract Task SetEmvTDataToResumeEmvAsync();
        public abstract Task<bool> RemoveCardAsync();
        public abstract Task ResetAsync();
        public abstract Task RebootAsync(bool waitForRestart = true);
        public abstract Task RefreshIdleScreenAsync();
        public abstract PinPadIdleScreenConfig IdleScreen { get; set; }
        public abstract Task<BarcodeRead> ScanBarcodeAsync(BarcodeScanOptions options = null);
        public abstract Task<PrintResult> Print(string printData);
        public abstract Task WaitAsync(WaitBeginningEventArgs waitBeginningEventArgs);
        public abstract Task<bool> GetYesNoTextAsync(YesNoTextRequestDto request);
        public abstract Task<SignatureData> GetContractSignatureAsync(RequestContractSignatureDto request,
            GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs);
        public abstract Task ClearDisplayAsync();
        
        public abstract Task DisableFormAsync();
        /// <summary>
        /// Shows a message, waits, and optionally resets the device, within a 30 second cap.
        /// </summary>
        public async Task DisplayTimedMessageAsync(string message, int delayMs, bool resetPinPad)
        {
            // Any PIN pad type whose name contains "null", in any letter case, returns at once
            // without showing anything.
            if (Type.ToString().ToLower().Contains("null"))
            {
                return;
            }

            // Longer delays are clamped. For example, 45000 becomes 30000, while 12000 is kept as
            // it is.
            if (delayMs > 30000) // 30 seconds max display time
            {
                delayMs = 30000;
            }

            // After clamping, only zero or negative delays fail this test; they are logged as
            // invalid and nothing is displayed.
            if (delayMs > 0 && delayMs <= 30000)
            {
                // An off-cloud pad that is not connected is skipped silently; in the cloud
                // IsConnected is always true, so the message is always sent.
                if (!IsConnected)
                {
                    return;
                }

                var waitBeginningEventArgs = new WaitBeginningEventArgs(BeginningEventAction.Continue)
                {
                    Prompt = message
                };
                await WaitAsync(waitBeginningEventArgs).ConfigureAwait(false);
                // The delay starts only after WaitAsync completes, so the message stays up for at
                // least delayMs before any reset.
                await Task.Delay(delayMs).ConfigureAwait(false);
                if (resetPinPad)
                {
                    // The reset comes after the delay, so the message is replaced only once the
                    // full display time has passed.
                    await ResetAsync().ConfigureAwait(false);
                }
            }
            else
            {
                Log.Debug($"Invalid delay: {delayMs}ms", RequestGuid);
            }
        }

        public virtual Task CompleteEmvQuickChipTransactionAsync()
        {
            // Drivers that do not override this method get an already completed task.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Drivers that do not override this method leave pinByPassed exactly as the caller passed
        /// it in.
        /// </summary>
        public virtual void GetPinByPassedFlag(TlvCollection keyValuePairs, ref bool pinByPassed)
        {
        }
    }
}
