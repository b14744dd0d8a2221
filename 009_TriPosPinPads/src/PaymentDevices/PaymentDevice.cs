/*
 * Base class for PIN pad devices that keeps a connection flag and hands configuration, reset and
 * card-reader work to objects assigned through its properties. Subclasses supply
 * CheckConnectionAsync and call the protected OnPinPadConnected, OnPinPadDisconnected and
 * OnPinPadConnectionError hooks, which update the flag and raise events. The public check methods
 * store the probe result in the same flag. In a cloud environment IsConnected and IsConfigured
 * always report true whatever the stored state.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Commands.Reboot;
using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.PaymentDevices
{
    public abstract class PaymentDevice : IPaymentDevice
    {
        /// <summary>
        /// Backing value for IsConnected; the connect, disconnect, error and check paths write it,
        /// but it is ignored when running in the cloud.
        /// </summary>
        private bool _isConnected;

        protected PaymentDevice() { }
        protected PaymentDevice(IPinPadTransport transport)
        {
            Transport = transport;
        }

        public bool IsConnected
        {
            get
            {
                if (EnvironmentUtility.IsCloud())
                    return true;

                return _isConnected;
            }
            protected set => _isConnected = value;
        }

        // This property should be overridden when needed.
        public virtual bool IsConfigured
        {
            get
            {
                if (EnvironmentUtility.IsCloud())
                    return true;

                // Reads the flag from Configuration.Data, which OnPinPadDisconnected sets to null,
                // so Configuration and its Data must be assigned before this runs outside the
                // cloud.
                return Configuration.Data.IsConfigured;
            }
            set => Configuration.Data.IsConfigured = value;
        }

        public virtual async Task ConfigureAsync(TriPos.PinPads.BeginningEvents.ConfigurationEvent configurationBeginningEventArgs)
        {
            await Configuration.ConfigureAsync(configurationBeginningEventArgs).ConfigureAwait(false);
        }
        /// <summary>
        /// Subclass probe of the device link; its result overwrites IsConnected in
        /// CheckConnectionAfterExceptionAsync and CheckPinPadConnectionAsync.
        /// </summary>
        protected abstract Task<bool> CheckConnectionAsync();

        public virtual PinPadType Type { get; }
        public IPinPadTransport Transport { get; set; }
        public Guid RequestGuid { get; set; }
        public IConfiguration Configuration { get; set; }
        public IPinPadReset Reset { get; set; }
        public IPinPadReboot Reboot { get; set; }
        protected IConnection Connection { get; set; }
        protected IRequestHandler RequestHandler { get; set; }
        protected IPacketValidator PacketValidator { get; set; }

        /// <summary>
        /// Returns the flag as it stands once Transport.Connect returns, so it is true only if
        /// something set it by then or when running in the cloud; Transport must be assigned.
        /// </summary>
        public bool StartConnection()
        {
            Transport.Connect();
            return IsConnected;
        }

        public virtual void StopConnection()
        {
            // With no transport the stop call is skipped but the flag is still cleared.
            Transport?.StopConnection();
            IsConnected = false;
        }

        public string SerialNumber { get; set; }

        /// <summary>
        /// Use to retrieve the serial number from the device; null when it could not be determined.
        /// </summary>
        public virtual string GetSerialNumber()
        {
            // The base class cannot read a serial number, so callers must handle null.
            return null;
        }

        public bool IsPreReadTransaction { get; set; }

        public event EventHandler<PinPadConnectedEventArgs> PinPadConnected;

        public event EventHandler<EventArgs> PinPadConnectionError;


        /// <summary>
        /// Only PinPadConnected subscribers are removed; PinPadConnectionError keeps its handlers.
        /// </summary>
        protected void ClearAllEventHandlers()
        {
            PinPadConnected = null;
        }

        /// <summary>
        /// Same probe as CheckPinPadConnectionAsync; only the log message differs, marking the
        /// check as following an exception.
        /// </summary>
        public async Task CheckConnectionAfterExceptionAsync()
        {
            var isConnected = await CheckConnectionAsync().ConfigureAwait(false);
            this.IsConnected = isConnected;
            Log.Debug($"Exception occurred, is PIN pad connected?[{this.IsConnected}]", RequestGuid);
        }

        public async Task CheckPinPadConnectionAsync()
        {
            var isConnected = await CheckConnectionAsync().ConfigureAwait(false);
            this.IsConnected = isConnected;
            Log.Debug($"Checking PIN pad connection. Connected? [{this.IsConnected}]", RequestGuid);
        }

        /// <summary>
        /// Logs the configuration report first, so Configuration.Data must be non-null here, then
        /// marks the device connected.
        /// </summary>
        protected void OnPinPadConnected(PinPadConnectedEventArgs pinPadConnectedEventArgs)
        {
            Log.Debug("---EMV Configuration Report Info---", RequestGuid);
            Log.Debug("---Model: " + Configuration.Data.Model, RequestGuid);
            Log.Debug("---Serial Number: " + Configuration.Data.SerialNumber, RequestGuid);
            Log.Debug("---Application Version: " + Configuration.Data.ApplicationVersion, RequestGuid);
            Log.Debug("---Operating System Version: " + Configuration.Data.OperatingSystemVersion, RequestGuid);
            Log.Debug("---Security Version: " + Configuration.Data.SecurityVersion, RequestGuid);
            Log.Debug("---EMV Kernel Version: " + Configuration.Data.EmvKernelVersion, RequestGuid);
            Log.Debug("---PCI Version: " + Configuration.Data.PciVersion, RequestGuid);
            Log.Debug("---End EMV Configuration Report Info---", RequestGuid);

            IsConnected = true;
            // IsConnected is already true when subscribers run.
            PinPadConnected?.Invoke(this, pinPadConnectedEventArgs);
        }

        protected void OnPinPadDisconnected(PinPadDisconnectedEventArgs pinPadDisconnectedEventArgs)
        {
            // The event arguments are not used; after this, IsConfigured and the connect report
            // need Data assigned again before their next use outside the cloud.
            Configuration.Data = null;
            IsConnected = false;
        }

        protected void OnPinPadConnectionError()
        {
            IsConnected = false;
            // Handlers are started through the delegate's BeginInvoke with no callback, so this
            // method does not wait for them, and they receive null event arguments.
            PinPadConnectionError?.BeginInvoke(this, null, null, null);
        }

        public virtual void BeginTransaction()
        {
        }

        /// <summary>
        /// Attempts card removal, then resets; a failed removal is logged and the reset still runs.
        /// </summary>
        public virtual async Task CancelTransactionAsync()
        {
            try
            {
                // When the device is not ICardReaderCapable, the null-conditional yields a null
                // task, and awaiting it throws into the catch below.
                await (this as ICardReaderCapable)?.CardReader.RemoveCardAsync();

            }
            catch (Exception ex)
            {
                Log.Error("VerifoneXPI Remove Card Request ", ex, RequestGuid);
            }

            if (Reset != null)
                await Reset.ResetAsync(RequestGuid).ConfigureAwait(false);
        }

        public virtual async Task<bool> CheckIfACardIsInsertedAsync()
        {
            try
            {
                // Any exception, including the one from awaiting a null task on a device without a
                // card reader, is logged and reported as false.
                bool result = await (this as ICardReaderCapable)?.CardReader.CheckIfACardIsInsertedAsync();
                if (result)
                    return true;
            }
            catch (Exception ex)
            {
                Log.Error("VerifoneXPI Check for Inserted Card Request ", ex, RequestGuid);
            }

            return false;
        }

        public virtual async Task<bool> WaitToRemoveCardAsync()
        {
            // Unlike the methods above there is no catch, so an exception here propagates and
            // skips the reset.
            bool result = await (this as ICardReaderCapable)?.CardReader.WaitToRemoveCardAsync();

            // Both branches reset when Reset is set; only the return value follows the reader's
            // result.
            if (result)
            {
                if (Reset != null)
                    await Reset.ResetAsync(RequestGuid).ConfigureAwait(false);

                return true;
            }

            if (Reset != null)
                await Reset.ResetAsync(RequestGuid).ConfigureAwait(false);

            return false;
        }
    }
}
