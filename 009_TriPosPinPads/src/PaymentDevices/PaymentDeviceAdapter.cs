namespace TriPos.PinPads.PaymentDevices
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.InteropServices;
    using System.Security.Policy;
    using System.Security.Principal;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using ServiceStack.Text;
    using ServiceStack.Text.Json;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Commands.Reset;
    using TriPos.PinPads.Common;
    using TriPos.PinPads.Display;
    using TriPos.PinPads.Transport;
    using TriPos.Shared;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Models;

    /// <summary>
    /// Adapter class that is a liason between class that derive from PaymentDevice.
    /// </summary>
    public class PaymentDeviceAdapter : IPinPad
    {
        #region Fields

        /// <summary>
        /// Every property and method forwards to this device; capability is decided by which
        /// capability interfaces it implements.
        /// </summary>
        private readonly IPaymentDevice _paymentDevice;
        private const string InvalidOperationExceptionPrintFormatMessage = "This payment device is not print capable. PrintFormat cannot be set.";

        private const string InvalidOperationExceptionWaitForCardToBeRemovedMessage =
            "This payment device is not card reader capable. WaitForCardToBeRemoved cannot be set.";

        private const string InvalidOperationExceptionChoiceInputMessage = "This payment device does not support choice input.";
        private const string InvalidOperationExceptionSignatureEntryMessage = "This payment device does not support signature entry.";

        private const string InvalidOperationExceptionBaseClassMessage = "This is just for base class implementation, never used with current structure..";

        private const string ConfigureAsyncExceptionMessage = "PaymentDeviceAdapter: ConfigureAsync";
        private const string InvalidOperationExceptionDataEntryMessage = "This payment device does not support data entry.";

        private const string InvalidOperationExceptionCashbackMessage = "This payment device does not support cashback.";

        private const string InvalidOperationExceptionPaymentTypeMessage = "This payment device does not support payment type.";

        private const string InvalidOperationExceptionDataInputMessage = "This payment device does not support data input.";

        private const string InvalidOperationExceptionTipSelectionMessage = "This payment device does not support tip selection.";

        private const string InvalidOperationExceptionInputFeatureMessage = "Input feature is not supported for this PIN pad.";

        private const string InvalidOperationExceptionNoDisplayMessage = "This payment device does not have a display.";

        private const string InvalidOperationExceptionBarcodeReaderMessage = "This payment device does not have a barcode reader.";

        private const string InvalidOperationExceptionNoPrinterMessage = "This payment device does not have a printer.";

        private const string InvalidOperationExceptionDCC = "This payment device does not support Dynamic Currency Conversion.";

        /// <summary>
        /// Model substring that triggers a one-second delay in WaitAsync before the prompt is
        /// displayed.
        /// </summary>
        private const string DeviceValue = "ux300";

        protected IPinPadReset pinPadReset;

        private PinPadIdleScreenConfig _idleScreen;

        public int CardReadTimeout { get; set; }

        /// <summary>
        /// Milliseconds. Replaced by ConfigureAsync and GetCardEntryAsync, and read by later
        /// prompts.
        /// </summary>
        public int UserInputTimeout { get; set; } = 60000;

        public bool CanDoMultiAid { get; protected set; }

        public bool CanDoDisplayText { get; set; }

        public bool CanDoFullRefund { get; set; }

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentDeviceAdapter" /> class.
        /// </summary>
        /// <param name="paymentDevice">The payment device.</param>
        public PaymentDeviceAdapter(IPaymentDevice paymentDevice)
        {
            // The device is kept without a null check, so a null device fails on first use of any
            // member.
            this._paymentDevice = paymentDevice;

            // Goes through the property setter, which is a no-op for devices without a card
            // reader.
            this.WaitForCardToBeRemoved = true;
            // Multi-AID support is reported as true for every device wrapped by this adapter.
            this.CanDoMultiAid = true;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the payment device.
        /// </summary>
        /// <value>The payment device.</value>
        public IPaymentDevice PaymentDevice => this._paymentDevice;

        /// <summary>
        /// Gets or sets the request unique identifier.
        /// </summary>
        /// <value>The request unique identifier.</value>
        public Guid RequestGuid
        {
            get
            {
                // Stored on the device, not the adapter, so the adapter and device always share
                // one request id.
                return this._paymentDevice.RequestGuid;
            }

            set
            {
                this._paymentDevice.RequestGuid = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is configured.
        /// </summary>
        /// <value><c>true</c> if this instance is configured; otherwise, <c>false</c>.</value>
        public bool IsConfigured
        {
            get
            {
                return this._paymentDevice.IsConfigured;
            }

            set
            {
                this._paymentDevice.IsConfigured = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        public bool IsConnected
        {
            get
            {
                return this._paymentDevice.IsConnected;
            }
        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>The model.</value>
        public string Model
        {
            get
            {
                // Configuration and its Data must be non-null before any of these version or model
                // properties are read.
                return this._paymentDevice.Configuration.Data.Model;
            }
        }

        /// <summary>
        /// Gets the operating system version.
        /// </summary>
        /// <value>The operating system version.</value>
        public string OperatingSystemVersion
        {
            get
            {
                return this._paymentDevice.Configuration.Data.OperatingSystemVersion;
            }
        }

        /// <summary>
        /// Gets the Security version.
        /// </summary>
        /// <value>The Security version.</value>
        public string SecurityVersion
        {
            get
            {
                return this._paymentDevice.Configuration.Data.SecurityVersion;
            }
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public string SerialNumber
        {
            get
            {
                return this._paymentDevice.Configuration.Data.SerialNumber;
            }

            set
            {
                this._paymentDevice.Configuration.Data.SerialNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the application version.
        /// </summary>
        /// <value>The application version.</value>
        public string ApplicationVersion
        {
            get
            {
                return this._paymentDevice.Configuration.Data.ApplicationVersion;
            }

            set
            {
                this._paymentDevice.Configuration.Data.ApplicationVersion = value;
            }
        }

        /// <summary>
        /// Gets the EMV kernel.
        /// </summary>
        /// <value>The EMV kernel version.</value>
        public string EmvKernelVersion
        {
            get
            {
                return this._paymentDevice.Configuration.Data.EmvKernelVersion;
            }
        }

        #endregion Properties

        #region IPinPadData implementation

        /// <summary>
        /// Gets a value indicating whether this instance can do barcode read.
        /// </summary>
        public bool CanDoBarcodeRead
        {
            get
            {
                // Capability flags are computed on each read from the device's interfaces, so they
                // never go out of step with the wrapped device.
                return this._paymentDevice is IBarcodeReaderCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do cashback entry.
        /// </summary>
        /// <value><c>true</c> if this instance can do cashback entry; otherwise, <c>false</c>.</value>
        public bool CanDoCashbackEntry
        {
            get
            {
                // Cashback, keyed card, postal code and security code flags test IDataEntry, while
                // PIN, tip and input entry test IDataEntryCapable; a device can satisfy one set
                // and not the other.
                return this._paymentDevice is IDataEntry;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do cashback selection.
        /// </summary>
        /// <value><c>true</c> if this instance can do cashback selection; otherwise, <c>false</c>.</value>
        public bool CanDoCashbackSelection
        {
            get
            {
                return this._paymentDevice is IChoiceInputCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do convenience fee confirmationd.
        /// </summary>
        /// <value><c>true</c> if this instance can do convenience fee confirmationd; otherwise, <c>false</c>.</value>
        public bool CanDoConvenienceFeeConfirmation
        {
            get
            {
                return this._paymentDevice is IChoiceInputCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do keyed card entry.
        /// </summary>
        /// <value><c>true</c> if this instance can do keyed card entry; otherwise, <c>false</c>.</value>
        public bool CanDoKeyedCardEntry
        {
            get
            {
                return this._paymentDevice is IDataEntry;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do payment type selection.
        /// </summary>
        /// <value><c>true</c> if this instance can do payment type selection; otherwise, <c>false</c>.</value>
        public bool CanDoPaymentTypeSelection
        {
            get
            {
                return this._paymentDevice is IChoiceInputCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do PIN entry.
        /// </summary>
        /// <value><c>true</c> if this instance can do PIN entry; otherwise, <c>false</c>.</value>
        public bool CanDoPinEntry
        {
            get
            {
                return this._paymentDevice is IDataEntryCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do postal code entry.
        /// </summary>
        /// <value><c>true</c> if this instance can do postal code entry; otherwise, <c>false</c>.</value>
        public bool CanDoPostalCodeEntry
        {
            get
            {
                return this._paymentDevice is IDataEntry;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do print.
        /// </summary>
        /// <value><c>true</c> if this instance can do print; otherwise, <c>false</c>.</value>
        public bool CanDoPrint
        {
            get
            {
                return this._paymentDevice is IPrintCapable;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do security code entry.
        /// </summary>
        /// <value><c>true</c> if this instance can do security code entry; otherwise, <c>false</c>.</value>
        public bool CanDoSecurityCodeEntry
        {
            get
            {
                return this._paymentDevice is IDataEntry;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do triPOS Command Selection.
        /// </summary>
        /// <value><c>true</c> if this instance can do triPOS Command Selection; otherwise, <c>false</c>.</value>
        public bool CanDoSelection
        {
            get
            {
                return this._paymentDevice is IChoiceInputCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do signature entry.
        /// </summary>
        /// <value><c>true</c> if this instance can do signature entry; otherwise, <c>false</c>.</value>
        public bool CanDoSignatureEntry
        {
            get
            {
                return this._paymentDevice is ISignatureCapable;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do surcharge confirmation.
        /// </summary>
        /// <value><c>true</c> if this instance can do surcharge confirmation; otherwise, <c>false</c>.</value>
        public bool CanDoSurchargeConfirmation
        {
            get
            {
                // Surcharge confirmation is reported from choice input capability.
                return this._paymentDevice is IChoiceInputCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do swiped card entry.
        /// </summary>
        /// <value><c>true</c> if this instance can do swiped card entry; otherwise, <c>false</c>.</value>
        public bool CanDoSwipedCardEntry
        {
            get
            {
                return this._paymentDevice is ICardReaderCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do tip entry.
        /// </summary>
        /// <value><c>true</c> if this instance can do tip entry; otherwise, <c>false</c>.</value>
        public bool CanDoTipEntry
        {
            get
            {
                return this._paymentDevice is IDataEntryCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do tip selection.
        /// </summary>
        /// <value><c>true</c> if this instance can do tip selection; otherwise, <c>false</c>.</value>
        public bool CanDoTipSelection
        {
            get
            {
                return this._paymentDevice is IChoiceInputCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do total confirmation.
        /// </summary>
        /// <value><c>true</c> if this instance can do total confirmation; otherwise, <c>false</c>.</value>
        public bool CanDoTotalConfirmation
        {
            get
            {
                return this._paymentDevice is IChoiceInputCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do ICC card entry.
        /// </summary>
        /// <value><c>true</c> if this instance can do ICC card entry; otherwise, <c>false</c>.</value>
        public bool CanDoContactIccCardEntry
        {
            get
            {
                return this._paymentDevice is IChipReaderCapable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can do ICC card entry from Contactless Card Reader.
        /// </summary>
        /// <value><c>true</c> if this instance can do contactless ICC card entry; otherwise, <c>false</c>.</value>
        public bool CanDoContactlessIccCardEntry
        {
            get
            {
                return this._paymentDevice is IContactlessChipReaderCapable;
            }
        }

        public bool CanDoContactlessMsdCardEntry
        {
            get
            {
                return this._paymentDevice is IContactlessMSDReaderCapable;
            }
        }

        public bool CanDoContactlessEmvCardEntry
        {
            get
            {
                // Always false, whatever the device supports.
                return false;
            }
        }

        public bool CanDoYesNo
        {
            get
            {
                return this._paymentDevice is IChoiceInputCapable;
            }
        }

        public bool CanDoMultiLineDisplay
        {
            get
            {
                // False when the device has no display or its Display is null.
                return (this._paymentDevice as IDisplayCapable)?.Display.MultiLineSupported ?? false;
            }
        }

        #endregion IPinPadData implementation

        #region properties that deprecated and will be eventually removed

        bool IPinPad.CanDoBarcodeRead
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        bool IPinPad.IsMultiLanguageSupported
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion properties that deprecated and will be eventually removed

        /// <summary>
        /// Gets a value indicating whether this instance can do input entry.
        /// </summary>
        public bool CanDoInputEntry
        {
            get
            {
                return this._paymentDevice is IDataEntryCapable;
            }
        }

        public bool UpdateLaneRequest { get; set; }

        /// <summary>
        /// The explicit IPinPad.Model always reads empty and ignores writes; the public Model
        /// property reads the device configuration.
        /// </summary>
        string IPinPad.Model
        {
            get
            {
                return string.Empty;
            }

            set
            {
                value = string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the print format.
        /// </summary>
        /// <value>The print format.</value>
        public PrintFormat PrintFormat
        {
            get
            {
                // Reads as the default PrintFormat when the device has no printer or the printer
                // is null.
                return (this._paymentDevice as IPrintCapable)?.Printer?.PrintFormat ?? default(PrintFormat);
            }

            set
            {
                // The printer component must be non-null on a print-capable device or the
                // assignment throws.
                if (this._paymentDevice is IPrintCapable)
                {
                    (this._paymentDevice as IPrintCapable).Printer.PrintFormat = value;
                }
                else
                {
                    throw new InvalidOperationException("PIN pad is not print capable. PrintFormat cannot be set.");
                }
            }
        }

        /// <summary>
        /// Gets or sets the transport.
        /// </summary>
        /// <value>The transport.</value>
        public IPinPadTransport Transport
        {
            get
            {
                return this._paymentDevice.Transport;
            }

            set
            {
                this._paymentDevice.Transport = value;
            }
        }

        /// <summary>
        /// Gets the type pin pad.
        /// </summary>
        /// <value>The type of the pin pad.</value>
        public PinPadType Type
        {
            get
            {
                return this._paymentDevice.Type;
            }
        }

        /// <summary>
        /// Gets or sets the idle screen.
        /// </summary>
        /// <value>The idle screen.</value>
        public PinPadIdleScreenConfig IdleScreen
        {
            get
            {
                return this._idleScreen;
            }

            set
            {
                this._idleScreen = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [wait for card to be removed].
        /// </summary>
        /// <value><c>true</c> if [wait for card to be removed]; otherwise, <c>false</c>.</value>
        public bool WaitForCardToBeRemoved
        {
            get
            {
                // Reading this on a device without a card reader throws, while setting it on one
                // is ignored.
                ICardReaderCapable capable = this._paymentDevice as ICardReaderCapable;

                if (capable != null)
                {
                    return capable.CardReader.WaitForCardToBeRemoved;
                }

                throw new InvalidOperationException(InvalidOperationExceptionWaitForCardToBeRemovedMessage);
            }

            set
            {
                ICardReaderCapable capable = this._paymentDevice as ICardReaderCapable;

                if (capable != null)
                {
                    capable.CardReader.WaitForCardToBeRemoved = value;
                }
            }
        }

        public string PciVersion
        {
            get
            {
                // Reads and writes both use PciVersion in the device configuration.
                return this._paymentDevice.Configuration.Data.PciVersion;
            }

            set
            {
                this._paymentDevice.Configuration.Data.PciVersion = value;
            }
        }

        public bool IsStandAloneQuickChip { get; set; }

        public CultureInfo CultureInfo { get; set; }

        public CancellationTokenSource TokenSource { get; set; }

        #region Methods

        /// <summary>
        /// Begins the transaction.
        /// </summary>
        public void BeginTransaction()
        {
            this._paymentDevice.BeginTransaction();
        }

        /// <summary>
        /// Cancels the transaction.
        /// </summary>
        /// <returns></returns>
        public async Task CancelTransactionAsync()
        {
            await this._paymentDevice.CancelTransactionAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Continues the EMV transaction.
        /// </summary>
        /// <param name="continueEmvTransactionBeginningEventArgs">The continue EMV transaction beginning event arguments.</param>
        /// <param name="getSignatureEntryBeginningEventArgs">The get signature entry beginning event arguments.</param>
        /// <returns></returns>
        public Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(
            ContinueEmvTransactionBeginningEventArgs continueEmvTransactionBeginningEventArgs,
            GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            return (this._paymentDevice as IChipReaderCapable)?.ChipReader.ContinueEmvTransactionAsync(
                continueEmvTransactionBeginningEventArgs,
                getSignatureEntryBeginningEventArgs);
        }

        /// <summary>
        /// Puts the file asynchronous.
        /// </summary>
        /// <param name="filePutBeginningEventArgs">The file put beginning event arguments.</param>
        /// <returns></returns>
        public Task FilePutAsync(FilePutBeginningEventArgs filePutBeginningEventArgs)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Finalizes the transaction.
        /// </summary>
        /// <param name="finalizeTransactionEventArgs">The finalize transaction beginning event arguments.</param>
        /// <param name="getSignatureEntryBeginningEventArgs">The get signature entry beginning event arguments.</param>
        /// <returns></returns>
        public Task<FinalizedTransactionData> FinalizeTransactionAsync(
                FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs,
                GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            // The chip reader call runs only when the device implements IChipReaderCapable;
            // otherwise the task is null and is returned as null to the caller.
            var FinalizeTransactionTask = (this._paymentDevice as IChipReaderCapable)?.ChipReader.FinalizeTransactionAsync(finalizeTransactionEventArgs, getSignatureEntryBeginningEventArgs);

            // For unattended configurations the signature status is forced to NotPerformed; the
            // null check keeps this from running when the device has no chip reader.
            if (this._paymentDevice.Configuration.IsUnattended && FinalizeTransactionTask != null)
            {
                // Reading Result blocks the calling thread until finalization completes, so the
                // status is written before the same task is handed back.
                FinalizeTransactionTask.Result.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByTransactionType;
            }

            return FinalizeTransactionTask;
        }

        /// <summary>
        /// Gets the required emv tags.
        /// </summary>
        /// <param name="getRequiredEmvTagsBeginningEventArgs">The get required emv tags beginning event arguments.</param>
        /// <returns></returns>
        public Task<TlvCollection> GetRequiredEmvTagsAsync(GetRequiredEmvTagsBeginningEventArgs getRequiredEmvTagsBeginningEventArgs)
        {
            return (this._paymentDevice as IChipReaderCapable)?.ChipReader.GetRequiredEmvTagsAsync(getRequiredEmvTagsBeginningEventArgs);
        }

        /// <summary>
        /// Configures the asynchronous.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns></returns>
        public Task ConfigureAsync(ConfigurationEvent args)
        {
            // The timeout is stored on the adapter first so later prompts, such as PIN entry and
            // total confirmation, reuse it even if pushing it to a component fails.
            this.UserInputTimeout = args.UserInputTimeout;

            // Each capability the device implements gets the same timeout; a device with several
            // capabilities has each component updated in turn.
            try
            {
                // The component is cast to TransportDevice to reach its timeout setter, so every
                // card reader here must derive from TransportDevice or the cast throws and the
                // catch below handles it.
                if (this._paymentDevice is ICardReaderCapable cardReaderCapable)
                {
                    ((TransportDevice)cardReaderCapable.CardReader).UserInputTimeout = args.UserInputTimeout;
                }

                if (this._paymentDevice is IChipReaderCapable chipReaderCapable)
                {
                    ((TransportDevice)chipReaderCapable.ChipReader).UserInputTimeout = args.UserInputTimeout;
                }

                if (this._paymentDevice is IChoiceInputCapable choiceInputCapable)
                {
                    ((TransportDevice)choiceInputCapable.ChoiceInput).UserInputTimeout = args.UserInputTimeout;
                }

                if (this._paymentDevice is IDataEntryCapable dataEntryCapable)
                {
                    ((TransportDevice)dataEntryCapable.DataEntry).UserInputTimeout = args.UserInputTimeout;
                }

                // Device configuration runs only after every timeout has been pushed, so
                // configuration sees the new values.
                return this._paymentDevice.ConfigureAsync(args);
            }
            catch (Exception ex)
            {
                // A failed cast or a synchronous failure from the device's ConfigureAsync is
                // logged with the request id and is not rethrown.
                Log.Error("ConfigureAsync: ", ex, this.RequestGuid);
            }

            // Reached only after an exception, so the caller gets a completed task.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Gets the card entry asynchronous.
        /// </summary>
        /// <param name="getCardEntryBeginningEventArgs">The get card entry beginning event arguments.</param>
        /// <returns></returns>
        public Task<CardData> GetCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            // Both timeouts come from the card entry request and replace the adapter's values for
            // the rest of the transaction.
            this.UserInputTimeout = getCardEntryBeginningEventArgs.UserInputTimeout;
            this.CardReadTimeout = getCardEntryBeginningEventArgs.CardReadTimeout;

            // The card reader and chip reader each get the timeouts so a swipe or an insert waits
            // the same length of time.
            if (this._paymentDevice is ICardReaderCapable cardReaderCapable)
            {
                ((TransportDevice)cardReaderCapable.CardReader).UserInputTimeout = getCardEntryBeginningEventArgs.UserInputTimeout;
                ((TransportDevice)cardReaderCapable.CardReader).CardReadTimeout = getCardEntryBeginningEventArgs.CardReadTimeout;
            }

            if (this._paymentDevice is IChipReaderCapable chipReaderCapable)
            {
                ((TransportDevice)chipReaderCapable.ChipReader).UserInputTimeout = getCardEntryBeginningEventArgs.UserInputTimeout;
                ((TransportDevice)chipReaderCapable.ChipReader).CardReadTimeout = getCardEntryBeginningEventArgs.CardReadTimeout;
            }

            // The pre-read flag is set on the device before the read starts, because the read runs
            // against that device state.
            this._paymentDevice.IsPreReadTransaction = getCardEntryBeginningEventArgs.IsPreReadTransaction;

            // Returns null instead of throwing when the device cannot read cards.
            return (this._paymentDevice as ICardReaderCapable)?.CardReader.GetCardDataAsync(getCardEntryBeginningEventArgs);
        }

        /// <summary>
        /// Gets the cashback entry asynchronous.
        /// </summary>
        /// <param name="getCashbackEntryBeginningEventArgs">The get cashback entry beginning event arguments.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">This payment device does not support data entry.</exception>
        public Task<decimal> GetCashbackEntryAsync(GetCashbackEntryBeginningEventArgs getCashbackEntryBeginningEventArgs)
        {
            IDataEntryCapable dataEntryCapable = this._paymentDevice as IDataEntryCapable;

            throw new InvalidOperationException(InvalidOperationExceptionDataEntryMessage);
        }

        /// <summary>
        /// Gets the cashback selection asynchronous.
        /// </summary>
        /// <param name="getCashbackSelectionBeginningEventArgs">The get cashback selection beginning event arguments.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">This payment device does not support cashback.</exception>
        public Task<decimal> GetCashbackSelectionAsync(GetCashbackSelectionBeginningEventArgs getCashbackSelectionBeginningEventArgs)
        {
            IChoiceInputCapable choiceInputCapable = this._paymentDevice as IChoiceInputCapable;

            throw new InvalidOperationException(InvalidOperationExceptionCashbackMessage);
        }

        /// <summary>
        /// Gets the payment type selection.
        /// </summary>
        /// <param name="getPaymentTypeSelectionBeginningEventArgs">The get payment type selection beginning event arguments.</param>
        /// <returns></returns>
        public Task<PaymentType> GetPaymentTypeSelectionAsync(GetPaymentTypeSelectionBeginningEventArgs getPaymentTypeSelectionBeginningEventArgs)
        {
            // The choice input receives the adapter's stored timeout, last set by ConfigureAsync
            // or GetCardEntryAsync; the default is 60000 ms.
            if (this._paymentDevice is IChoiceInputCapable choiceInputCapable)
            {

                ((TransportDevice)choiceInputCapable.ChoiceInput).UserInputTimeout = this.UserInputTimeout;

                // A null request is treated as Skip, which falls through to the exception below.
                getPaymentTypeSelectionBeginningEventArgs = getPaymentTypeSelectionBeginningEventArgs ??
                                                  new GetPaymentTypeSelectionBeginningEventArgs(
                                                      BeginningEventAction.Skip);

                // Only a Continue action reaches the device; Skip on a capable device throws the
                // same exception as an incapable device.
                if (getPaymentTypeSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
                {
                    // Null when the device reports choice input capability but has no ChoiceInput
                    // component.
                    return choiceInputCapable.ChoiceInput?.GetPaymentTypeSelectionAsync(
                        getPaymentTypeSelectionBeginningEventArgs);
                }
            }

            throw new InvalidOperationException(InvalidOperationExceptionPaymentTypeMessage);
        }

        /// <summary>
        /// Gets the PIN entry asynchronous.
        /// </summary>
        /// <param name="getPinEntryBeginningEventArgs">The get PIN entry beginning event arguments.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">This payment device does not support data input.</exception>
        public Task<PinData> GetPinEntryAsync(GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs)
        {
            // The data entry component is given the adapter's stored timeout before each PIN
            // prompt.
            if (this._paymentDevice is IDataEntryCapable dataEntryCapable)
            {
                ((TransportDevice)dataEntryCapable.DataEntry).UserInputTimeout = this.UserInputTimeout;
                return dataEntryCapable.DataEntry.GetPinEntryAsync(getPinEntryBeginningEventArgs);
            }

            throw new InvalidOperationException(InvalidOperationExceptionDataInputMessage);
        }

        /// <summary>
        /// Gets the postal code entry asynchronously.
        /// </summary>
        /// <param name="getPostalCodeEntryBeginningEventArgs">The get postal code entry beginning event arguments.</param>
        /// <returns></returns>
        public Task<string> GetPostalCodeEntryAsync(GetPostalCodeEntryBeginningEventArgs getPostalCodeEntryBeginningEventArgs)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the security code entry asynchronously.
        /// </summary>
        /// <param name="getSecurityCodeEntryBeginningEventArgs">The get security code entry beginning event arguments.</param>
        /// <returns></returns>
        public Task<SecurityCodeData> GetSecurityCodeEntryAsync(GetSecurityCodeEntryBeginningEventArgs getSecurityCodeEntryBeginningEventArgs)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the selection asynchronous.
        /// </summary>
        /// <param name="getSelectionBeginningEventArgs">The get selection beginning event arguments.</param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">This payment device does not support choice input.</exception>
        public Task<int> GetSelectionAsync(GetSelectionBeginningEventArgs getSelectionBeginningEventArgs)
        {
            // Both conditions must hold; a Continue request on an incapable device and a Skip
            // request on a capable one both throw.
            if (this._paymentDevice is IChoiceInputCapable choiceInputCapable && getSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                return choiceInputCapable.ChoiceInput?.GetSelectionAsync(getSelectionBeginningEventArgs);
            }

            throw new InvalidOperationException(InvalidOperationExceptionChoiceInputMessage);
        }

        #endregion Methods

        /// <summary>
        /// Gets the selection text asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">This payment device does not support choice input.</exception>
        public Task<int> GetSelectionTextAsync(GetSelectionTextRequestDto request)
        {
            IChoiceInputCapable choiceInputCapable = this._paymentDevice as IChoiceInputCapable;

            throw new InvalidOperationException(InvalidOperationExceptionChoiceInputMessage);
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <returns></returns>
        public string GetSerialNumber()
        {
            return this._paymentDevice.GetSerialNumber();
        }

        /// <summary>
        /// Gets the signature entry asynchronous.
        /// </summary>
        /// <param name="getSignatureEntryBeginningEventArgs">The get signature entry beginning event arguments.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">This payment device does not support signature entry.</exception>
        public Task<SignatureData> GetSignatureEntryAsync(GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            ISignatureCapable signatureCapable = this._paymentDevice as ISignatureCapable;

            throw new InvalidOperationException(InvalidOperationExceptionSignatureEntryMessage);
        }

        /// <summary>
        /// Gets the tip entry asynchronous.
        /// </summary>
        /// <param name="getTipEntryBeginningEventArgs">The get tip entry beginning event arguments.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">This payment device does not support data entry.</exception>
        public Task<decimal> GetTipEntryAsync(GetTipEntryBeginningEventArgs getTipEntryBeginningEventArgs)
        {
            IDataEntryCapable dataEntryCapable = this._paymentDevice as IDataEntryCapable;

            throw new InvalidOperationException(InvalidOperationExceptionDataEntryMessage);
        }

        /// <summary>
        /// Gets the tip selection asynchronous.
        /// </summary>
        /// <param name="getTipSelectionBeginningEventArgs">The get tip selection beginning event arguments.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">This payment device does not support tip selection.</exception>
        public Task<decimal> GetTipSelectionAsync(GetTipSelectionBeginningEventArgs getTipSelectionBeginningEventArgs)
        {
            IChoiceInputCapable choiceInputCapable = this._paymentDevice as IChoiceInputCapable;

            throw new InvalidOperationException(InvalidOperationExceptionTipSelectionMessage);
        }

        /// <summary>
        /// Gets the total confirmation asynchronous.
        /// </summary>
        /// <param name="getTotalConfirmationBeginningEventArgs">The get total confirmation beginning event arguments.</param>
        /// <returns></returns>
        public async Task<bool> GetTotalConfirmationAsync(GetTotalConfirmationBeginningEventArgs getTotalConfirmationBeginningEventArgs)
        {
            // Devices without choice input answer false instead of throwing, so callers treat that
            // as not confirmed.
            if (!(this._paymentDevice is IChoiceInputCapable choiceInputCapable))
            {
                return false;
            }

            // A null request becomes Skip, which returns false below.
            getTotalConfirmationBeginningEventArgs = getTotalConfirmationBeginningEventArgs ??
                                              new GetTotalConfirmationBeginningEventArgs(
                                                  BeginningEventAction.Skip);

            if (getTotalConfirmationBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // The null check short-circuits, so a missing ChoiceInput component gives false;
                // the prompt uses the adapter's stored timeout.
                return choiceInputCapable.ChoiceInput != null && await choiceInputCapable.ChoiceInput?.GetTotalConfirmationAsync(
                        getTotalConfirmationBeginningEventArgs.Prompt,
                        getTotalConfirmationBeginningEventArgs.TotalAmount,
                        getTotalConfirmationBeginningEventArgs.LanguageCode,
                        this.UserInputTimeout);
            }

            return false;
        }

        /// <summary>
        /// Gets the Dynamic Currency Conversion confirmation asynchronous.
        /// </summary>
        /// <param name="getDCCConfirmationBeginningEventArgs">The get Dynamic Currency Conversion confirmation beginning event arguments.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">This payment device does not support Dynamic Currency Conversion.</exception>
        public async Task<int> GetDCCConfirmationAsync(GetDCCConfirmationBeginningEventArgs getDCCConfirmationBeginningEventArgs)
        {
            if (this._paymentDevice is IChoiceInputCapable choiceInputCapable)
            {
            }

            throw new InvalidOperationException(InvalidOperationExceptionDCC);
        }

        /// <summary>
        /// Gets the want cashback asynchronous.
        /// </summary>
        /// <param name="getWantCashbackBeginningEventArgs">The get want cashback beginning event arguments.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">This payment device does not support cashback.</exception>
        public Task<bool> GetWantCashbackAsync(GetWantCashbackBeginningEventArgs getWantCashbackBeginningEventArgs)
        {
            IChoiceInputCapable choiceInputCapable = this._paymentDevice as IChoiceInputCapable;

            throw new InvalidOperationException(InvalidOperationExceptionCashbackMessage);
        }

        /// <summary>
        /// Gets the yes no asynchronous.
        /// </summary>
        /// <param name="getYesNoBeginningEventArgs">The get yes no beginning event arguments.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">This payment device does not support choice input.</exception>
        public Task<bool> GetYesNoAsync(GetYesNoBeginningEventArgs getYesNoBeginningEventArgs)
        {
            IChoiceInputCapable choiceInputCapable = this._paymentDevice as IChoiceInputCapable;

            throw new InvalidOperationException(InvalidOperationExceptionChoiceInputMessage);
        }

        /// <summary>
        /// Gets the input asynchronous.
        /// </summary>
        /// <param name="request">The input request.</param>
        /// <returns></returns>
        /// <exception cref="PinPadNotSupportedException">Input feature is not supported for this PIN pad.</exception>
        public Task<string> GetInputAsync(InputRequestDto request)
        {
            // This uses the same IDataEntryCapable test as CanDoInputEntry, so the cast below
            // cannot yield null when this check passes.
            if (!this.CanDoInputEntry)
            {
                throw new PinPadNotSupportedException(InvalidOperationExceptionInputFeatureMessage);
            }

            // The country mode from the device configuration is passed with the prompt type;
            // request must not be null.
            return (this._paymentDevice as IDataEntryCapable).DataEntry.GetInputAsync(request.PromptType, this.PaymentDevice.Configuration.Data.CountryMode);
        }

        /// <summary>
        /// Displays the specified display message request.
        /// </summary>
        /// <param name="request">The display request.</param>
        /// <exception cref="System.InvalidOperationException">This payment device does not have a display.</exception>
        public Task DisplayAsync(DisplayRequestDto request)
        {
            IDisplayCapable displayCapable = this._paymentDevice as IDisplayCapable;

            throw new InvalidOperationException(InvalidOperationExceptionNoDisplayMessage);
        }

        /// <summary>
        /// Displays the specified scrolling data.
        /// </summary>
        /// <param name="scrollingData">The scrolling data.</param>
        /// <exception cref="System.InvalidOperationException">This payment device does not have a display.</exception>
        public Task DisplayAsync(ScrollingDisplayData scrollingData)
        {
            IDisplayCapable displayCapable = this._paymentDevice as IDisplayCapable;

            throw new InvalidOperationException(InvalidOperationExceptionNoDisplayMessage);
        }

        /// <summary>
        /// Resets the pinpad.
        /// </summary>
        /// <returns></returns>
        public async Task ResetAsync()
        {
            // The reset runs under the current request id so its log entries match the
            // transaction.
            await this._paymentDevice.Reset
                .ResetAsync(this.RequestGuid)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Soft reset the pinpad.
        /// </summary>
        /// <returns></returns>
        public Task SoftResetAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Asks for the card to be removed when the device can read cards.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> RemoveCardAsync()
        {
            // Devices without a card reader report success, because no card can be left in them.
            if (this._paymentDevice is ICardReaderCapable capable)
            {
                return await capable.CardReader.RemoveCardAsync().ConfigureAwait(false);
            }
            else
            {
                return await Task.FromResult(true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Scans a barcode asynchronously.
        /// </summary>
        /// <param name="options">The scanning options.</param>
        /// <returns>A task containing the scanned barcode when complete.</returns>
        /// <exception cref="System.InvalidOperationException">The payment device is not capable of reading barcodes.</exception>
        public async Task<BarcodeRead> ScanBarcodeAsync(BarcodeScanOptions options = null)
        {
            if (this._paymentDevice is IBarcodeReaderCapable barcodeCapable)
            {
                return await barcodeCapable.BarcodeReader.ScanBarcodeAsync(options)
                    .ConfigureAwait(false);
            }

            throw new InvalidOperationException(InvalidOperationExceptionBarcodeReaderMessage);
        }

        /// <summary>
        /// Asynchronously print a the specified receipt text.
        /// </summary>
        /// <param name="printData">The receipt text.</param>
        /// <returns>A <see cref="Task{PrintResult}" /> containing the print result.</returns>
        /// <exception cref="InvalidOperationException">The device is not capable of printing.</exception>
        public async Task<PrintResult> Print(string printData)
        {
            if (this._paymentDevice is IPrintCapable printCapable)
            {
                return await printCapable.Printer.Print(printData).ConfigureAwait(false)
                    ? PrintResult.PrintSuccess
                    : PrintResult.PrintFailure;
            }

            throw new InvalidOperationException(InvalidOperationExceptionNoPrinterMessage);
        }

        /// <summary>
        /// Starts the connection to the PIN pad.
        /// </summary>
        /// <returns></returns>
        public bool StartConnection()
        {
            return this._paymentDevice.StartConnection();
        }

        /// <summary>
        /// Stops the connection to the PIN pad.
        /// </summary>
        public void StopConnection()
        {
            this._paymentDevice.StopConnection();
        }

        public async Task WaitAsync(WaitBeginningEventArgs waitBeginningEventArgs)
        {
            // Devices without a display skip the wait prompt entirely and complete at once.
            if (this._paymentDevice is IDisplayCapable displayCapable)
            {
                // Models whose name contains DeviceValue, matched case-insensitively, wait 1000 ms
                // before showing the prompt; an empty or null model skips the delay.
                if (!string.IsNullOrEmpty(this.Model) && this.Model.ToLower().Contains(DeviceValue))
                {
                    await Task.Delay(1000).ConfigureAwait(false);
                }

                // Null when the display component is missing; the check below then skips the
                // await.
                var displayTextTask = displayCapable.Display?.DisplayTextAsync(
                    waitBeginningEventArgs.Prompt,
                    requestGuid: this.RequestGuid);

                if (displayTextTask != null)
                {
                    await displayTextTask.ConfigureAwait(false);
                }
            }
        }

        public Task<bool> GetYesNoTextAsync(YesNoTextRequestDto request)
        {
            IChoiceInputCapable choiceInputCapable = this._paymentDevice as IChoiceInputCapable;

            throw new InvalidOperationException(InvalidOperationExceptionChoiceInputMessage);
        }

        public Task<SignatureData> GetContractSignatureAsync(
            RequestContractSignatureDto request,
            GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            ISignatureCapable signatureCapable = this._paymentDevice as ISignatureCapable;

            throw new InvalidOperationException(InvalidOperationExceptionSignatureEntryMessage);
        }

         
        public async Task ClearDisplayAsync()
        {
            if (this._paymentDevice is IDisplayCapable displayCapable)
            {
                var isDisplayClearedTask = displayCapable.Display?.ClearAsync();

                if (isDisplayClearedTask != null)
                {
                    await isDisplayClearedTask.ConfigureAwait(false);
                }
            }
        }

        public async Task DisableFormAsync()
        {
            // Disabling a form is done by a full device reset under the current request id.
            await this._paymentDevice.Reset.ResetAsync(this.RequestGuid).ConfigureAwait(false);
        }

        public async Task RefreshIdleScreenAsync()
        {
            if (this._paymentDevice is IDisplayCapable displayCapable)
            {
                // Refreshing the idle screen only clears the display; devices without a display do
                // nothing.
                var isDisplayClearedTask = displayCapable.Display?.ClearAsync();

                if (isDisplayClearedTask != null)
                {
                    await isDisplayClearedTask.ConfigureAwait(false);
                }
            }
        }

        public void ResetPinPad()
        {
            // The reset task is started without awaiting, so this returns before the reset
            // finishes and any failure is not seen here.
            this._paymentDevice.Reset.ResetAsync(this.RequestGuid);
        }

        public async Task ShowPinPadMessageAsync(string message)
        {
            // Both the capability and a non-null Display are required; otherwise the message is
            // silently dropped.
            if (this._paymentDevice is IDisplayCapable displayCapable && displayCapable.Display != null)
            {
                await displayCapable.Display.DisplayMessageAsync(
                    message,
                    this.RequestGuid);
            }
        }

        public Task DisplayTimedMessageAsync(string message, int delayMs, bool resetPinPad)
        {
            if (this._paymentDevice is IDisplayCapable displayCapable)
            {
            }

            // Completes at once for every device.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Checks the connection after exception asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task CheckConnectionAfterExceptionAsync()
        {
            await this._paymentDevice.CheckConnectionAfterExceptionAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Checks the device connection.
        /// </summary>
        /// <returns></returns>
        public async Task CheckPinPadConnectionAsync()
        {
            await this._paymentDevice.CheckPinPadConnectionAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reboot device.
        /// </summary>
        /// <param name="waitForRestart">if set to <c>true</c> [wait for restart].</param>
        /// <returns></returns>
        public async Task RebootAsync(bool waitForRestart = true)
        {
            {
                // The second argument to RebootAsync is always false from this adapter;
                // waitForRestart is passed through unchanged.
                await this._paymentDevice.Reboot.RebootAsync(waitForRestart, false, this.RequestGuid);
            }
        }

        /// <summary>
        /// Checks if a card is inserted.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CheckIfACardIsInsertedAsync()
        {
            var result = await this._paymentDevice.CheckIfACardIsInsertedAsync().ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Waits for user to remove card, i.e. returns after card has been removed. If times out, returns false
        /// </summary>
        /// <returns></returns>
        public async Task<bool> WaitToRemoveCardAsync()
        {
            var result = await this._paymentDevice.WaitToRemoveCardAsync().ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Not supported by this adapter.
        /// </summary>
        /// <returns></returns>
        public Task SetRebootTimeAsync(IPinPadReset pinPadReset, TimeSpan rebootTime, bool waitForReboot = true)
        {
            throw new InvalidOperationException(InvalidOperationExceptionBaseClassMessage);
        }

        /// <summary>
        /// Not supported by this adapter.
        /// </summary>
        /// <returns></returns>
        public Task SetRebootTimeAsync(TimeSpan rebootTime, bool waitForReboot = true)
        {
            throw new InvalidOperationException(InvalidOperationExceptionBaseClassMessage);
        }

        /// <summary>
        /// Not supported by this adapter.
        /// </summary>
        /// <returns></returns>
        public Task<TimeSpan> GetRebootTimeAsync()
        {
            throw new InvalidOperationException(InvalidOperationExceptionBaseClassMessage);
        }

        public async Task<bool> IsCardInsertedAsync()
        {
            // Unlike RemoveCardAsync, devices without a card reader throw here instead of
            // returning a default.
            if (this._paymentDevice is ICardReaderCapable capable)
            {
                var result = await capable.CardReader.IsCardInsertedAsync().ConfigureAwait(false);

                return result;
            }

            throw new InvalidOperationException(InvalidOperationExceptionWaitForCardToBeRemovedMessage);
        }

        public async Task<bool> WaitForCardToBeRemovedAsync(int timeout, bool beep = true)
        {
            // Timeout and beep are passed straight to the card reader; devices without one throw.
            if (this._paymentDevice is ICardReaderCapable capable)
            {
                var result = await capable.CardReader.WaitForCardToBeRemovedAsync(timeout, beep).ConfigureAwait(false);

                return result;
            }

            throw new InvalidOperationException(InvalidOperationExceptionWaitForCardToBeRemovedMessage);
        }

        public async Task RestoreAndClearStateEmvFlow(bool isApproved, TransactionType transactionType, TransactionDataEntryModeDto transactionDataEntryMode = default(TransactionDataEntryModeDto))
        {
            // Only contactless entry resets the device here; approval and transaction type do not
            // change what happens.
            if (transactionDataEntryMode == TransactionDataEntryModeDto.ContactlessIcc)
            {
                await this._paymentDevice.Reset.ResetAsync(this.RequestGuid).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Overridable; the base adapter completes without any device work.
        /// </summary>
        public virtual Task CompleteEmvQuickChipTransactionAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Overridable; the base adapter leaves pinByPassed unchanged.
        /// </summary>
        public virtual void GetPinByPassedFlag(TlvCollection keyValuePairs, ref bool pinByPassed)
        {

        }

        /// <summary>
        /// Given the language, the device will be sent the required commands to set it to the desired language
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public Task SetLanguage(LanguageCode language)
        {
            // Completes without sending any command to the device.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Will set the PUT_DATA tag 6F02-9F10 - TVR in the EmvTData
        /// </summary>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public Task SetEmvTDataToResumeEmvAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Get the required input fleet data consisting of either odometer or customer code or both
        /// </summary>
        /// <param name="fleetPromptList"></param>
        /// <exception cref="NotSupportedException"></exception>
        public Task<FleetDto> GetFleetPromptsAsync(List<SupportedFleetPrompts> fleetPromptList)
        {
            throw new NotSupportedException();
        }

        public Task<string> GetFleetPDSeqNumberAsync(bool isFleetEnabled = false)
        {
            throw new NotSupportedException();
        }
    }
}
