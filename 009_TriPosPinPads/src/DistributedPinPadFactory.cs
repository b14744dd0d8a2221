/*
 * Builds an IPinPad for a lane from the master configuration. It finds the lane's PinPad settings
 * and turns the Driver text into a PinPadType. It then picks a transport: TCP/IP when an IP
 * address and a port from 1 to 65535 are set, otherwise serial when a ComPort is set. Each path
 * runs its own validation, gets a transport from PinPadTransportFactory and hands it to the
 * internal Create(type, transport), which maps the type to a concrete pin pad class. Only the
 * serial path logs its settings and the new pin pad's capability flags.
 */
namespace TriPos.PinPads
{
    using Common;
    using System.IO.Ports;
    using Ingenico.UPPDevice;
    using Shared.Common;
    using Shared.Configuration;
    using Shared.Exceptions;
    using Shared.Extensions;
    using Shared.Logging;
    using Test;
    using Transport;
    using System;
    using System.Linq;

    public class DistributedPinPadFactory : IPinPadFactory
    {
        /// <summary>
        /// Read again on every public Create call through GetMasterConfig, so each lookup uses
        /// whatever master config the factory returns at that moment.
        /// </summary>
        private readonly IConfigFactory configFactory;

        public DistributedPinPadFactory(IConfigFactory configFactory)
        {
            this.configFactory = configFactory;
        }

        /// <summary>
        /// Resolves the lane's config and delegates to the private Create; an unknown lane or a
        /// lane without a PinPad section ends in PinPadDriverException.
        /// </summary>
        public IPinPad Create(ILaneIdentifier laneIdentifier)
        {
            var masterConfig = this.configFactory.GetMasterConfig();
            // SingleOrDefault throws if two lanes share the same LaneId; an unknown lane gives a
            // null PinPad config, which is rejected here before the private Create runs.
            var laneConfig = masterConfig.Lanes.AllLanes.SingleOrDefault(c => c.LaneId == laneIdentifier.LaneId);
            var pinPadConfig = laneConfig?.PinPad;
            if (pinPadConfig == null)
            {
                throw new PinPadDriverException("No PIN pad configuration was found for lane " + laneIdentifier.LaneId + ".");
            }

            return this.Create(pinPadConfig);
        }

        /// <summary>
        /// The driver type is checked before any transport, so a bad Driver fails even when the
        /// connection settings are fine. TCP/IP is tried before serial, so a config with both an
        /// IpAddress and a ComPort gets a TCP/IP pin pad. With IpAddress set, IpPort 0 and ComPort
        /// "COM3", the IP check fails on the port and the serial path is used.
        /// </summary>
        private IPinPad Create(PinPadConfig pinPadConfig)
        {
            var pinPadType = GetPinPadTypeFromConfig(pinPadConfig);
            if (pinPadType == PinPadType.Unknown)
            {
                var err = "Invalid PIN pad drive: '" + pinPadConfig.Driver +
                          "'. TriPOS supports the following values for the pinpad driver:'Null', 'IngenicoUpp'";
                throw new PinPadDriverException(err);
            }
            if (IsValidTcpIpServerPinPad(pinPadConfig))
            {
                return CreateTcpIpServerPinPad(pinPadType, pinPadConfig);
            }

            if (IsValidUsbPinPad(pinPadConfig))
            {
                return CreateSerialPinPad(pinPadType, pinPadConfig);
            }

            // Reached only when neither the IP check nor the ComPort check passes; Model and
            // SerialNumber appear in the message, but no check here reads them.
            throw new PinPadDriverException(
                $@"Could not determine what type of PIN pad to create. Please supply a ComPort for a Serial PIN pad, and IP Address and valid port for a TCP/IP Server PIN pad, and a Model and Serial Number for a TCP/IP client PIN pad. Found ComPort:{pinPadConfig
                    .ComPort}, IP Address:{pinPadConfig
                    .IpAddress}, IP Port:{pinPadConfig.IpPort}, Model Number:{pinPadConfig.Model}, Serial Number:{pinPadConfig
                    .SerialNumber}");
        }

        /// <summary>
        /// Driver text that maps to no PinPadType comes back as Unknown, which the caller rejects.
        /// </summary>
        private static PinPadType GetPinPadTypeFromConfig(PinPadConfig pinPadConfig)
        {
            return pinPadConfig.Driver.ToEnumOrDefault(PinPadType.Unknown, true);
        }

        private bool IsValidPinPadConfiguration(PinPadConfig pinPadConfig)
        {
            return IsValidUsbPinPad(pinPadConfig) || IsValidTcpIpServerPinPad(pinPadConfig);
        }

        /// <summary>
        /// Only the presence of a ComPort string is tested here; the baud rate, parity and other
        /// serial settings are validated later in CreateSerialPinPad.
        /// </summary>
        private bool IsValidUsbPinPad(PinPadConfig pinPadConfig)
        {
            return !string.IsNullOrEmpty(pinPadConfig.ComPort);
        }

        /// <summary>
        /// The port must lie from 1 to 65535: 0 or 65536 fails, so such a config falls through to
        /// the serial test.
        /// </summary>
        private bool IsValidTcpIpServerPinPad(PinPadConfig pinPadConfig)
        {
            return !string.IsNullOrEmpty(pinPadConfig.IpAddress) && pinPadConfig.IpPort > 0 && pinPadConfig.IpPort < 65536;
        }

        private IPinPad CreateTcpIpServerPinPad(PinPadType type, PinPadConfig pinPadConfig)
        {
            string errors;
            // A second, fuller validation of the IP settings; its error text is appended to the
            // exception message.
            if (!pinPadConfig.IsIpCommunicationConfigurationValid(out errors))
            {
                throw new PinPadDriverException(
                    "The PIN pad is not correctly configured for IP communication even though there is an IP Address defined. Validation errors: " +
                    errors);
            }

            return this.Create(type, pinPadConfig.IpAddress, pinPadConfig.IpPort);
        }

        private IPinPad CreateSerialPinPad(PinPadType type, PinPadConfig pinPadConfig)
        {
            string errors;
            // The Null driver skips serial validation, so a Null pin pad needs only a ComPort;
            // every other type must pass IsSerialCommunicationConfigurationValid.
            if (type != PinPadType.Null && !pinPadConfig.IsSerialCommunicationConfigurationValid(out errors))
            {
                throw new PinPadDriverException(
                    "The PIN pad is not correctly configured for serial communication even though there is a COM port defined.  Validation errors: " +
                    errors);
            }

            return this.Create(type,
                pinPadConfig.ComPort,
                pinPadConfig.BaudRate,
                pinPadConfig.GetParity(),
                pinPadConfig.DataBits,
                pinPadConfig.GetStopBits(),
                pinPadConfig.GetHandshake(), pinPadConfig.Model);
        }

        /// <summary>
        /// Maps a PinPadType to a concrete pin pad over an already-built transport. Several retired
        /// device types throw NotSupportedException, and some pairs of enum names map to the same
        /// class. Unknown and every other unlisted type reach the default branch and throw. Each
        /// case that does not throw assigns pinPad, so the method never returns null.
        /// </summary>
        internal IPinPad Create(PinPadType type, IPinPadTransport transport)
        {
            IPinPad pinPad = null;
            switch (type)
            {         
                case PinPadType.IngenicoUpp:
                    pinPad = new IngenicoUppPinPad(transport, null);
                    break;

                case PinPadType.Verifone:
                case PinPadType.Ingenico:
                case PinPadType.Pax:
                case PinPadType.Hypercom:
                case PinPadType.Telium:
                    throw new NotSupportedException($"The driver type {type} is no longer supported.");

                case PinPadType.Null:
                    pinPad = new NullPinPad(transport);
                    break;
                case PinPadType.DebitNull:
                    pinPad = new DebitNullPinPad(transport);
                    break;
                case PinPadType.GiftNull:
                    pinPad = new GiftNullPinPad(transport);
                    break;
                case PinPadType.FinancialCardReadNull:
                    pinPad = new FinancialCardReadNullPinPad(transport);
                    break;
                case PinPadType.NullPinPadDoesNotSupportSignature:
                case PinPadType.NullDoesNotSupportSignature:
                    pinPad = new NullPinPadDoesNotSupportSignature(transport);
                    break;
                case PinPadType.NullPinPadReturnsContactlessMsd:
                case PinPadType.NullReturnsContactlessMsd:
                    pinPad = new NullPinPadReturnsContactlessMsd(transport);
                    break;
                case PinPadType.NullPinPadReturnsEncryptedContactlessMsd:
                case PinPadType.NullReturnsEncryptedContactlessMsd:
                    pinPad = new NullPinPadReturnsEncryptedContactlessMsd(transport);
                    break;
                case PinPadType.ConfigurableNull:
                    pinPad = new ConfigurableNullPinPad(transport);
                    break;

                case PinPadType.VirtualNoOp:
                    pinPad = new VirtualPinPad(transport);
                    break;

                default:
                    throw new NotSupportedException(type + " not supported by this IPinPadCreate");
            }

            return pinPad;
        }

        /// <summary>
        /// Serial path: logs the port settings, builds the transport through
        /// PinPadTransportFactory, creates the pin pad over it and logs its capabilities.
        /// </summary>
        private IPinPad Create(PinPadType type, string port, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake, string model = null)
        {
            Log.Debug($"Creating {type} PIN pad. Port: [{port}], Baud Rate: [{baudRate}], Parity: [{parity}], Data Bits: [{dataBits}], Stop Bits: [{stopBits}], Handshake: [{handshake}], Model : [ {model ?? string.Empty}]");
            var transport = PinPadTransportFactory.Create(type, port, baudRate, parity, dataBits, stopBits, handshake,model);
            var pinPad = this.Create(type, transport);
            LogPinPadInfo(pinPad);
            return pinPad;
        }

        /// <summary>
        /// Writes each capability flag at debug level. CanDoInputEntry is read only when the
        /// instance derives from PinPad, because IPinPad does not expose it.
        /// </summary>
        private static void LogPinPadInfo(IPinPad pinPad)
        {
            Log.Debug($"PIN pad CanDoCashbackEntry: {pinPad.CanDoCashbackEntry}");
            Log.Debug($"PIN pad CanDoCashbackSelection: {pinPad.CanDoCashbackSelection}");
            Log.Debug($"PIN pad CanDoContactlessIccCardEntry: {pinPad.CanDoContactlessIccCardEntry}");
            Log.Debug($"PIN pad CanDoContactlessMsdCardEntry: {pinPad.CanDoContactlessMsdCardEntry}");
            Log.Debug($"PIN pad CanDoKeyedCardEntry: {pinPad.CanDoKeyedCardEntry}");
            Log.Debug($"PIN pad CanDoMultiAid: {pinPad.CanDoMultiAid}");
            Log.Debug($"PIN pad CanDoPaymentTypeSelection: {pinPad.CanDoPaymentTypeSelection}");
            Log.Debug($"PIN pad CanDoPinEntry: {pinPad.CanDoPinEntry}");
            Log.Debug($"PIN pad CanDoPostalCodeEntry: {pinPad.CanDoPostalCodeEntry}");
            Log.Debug($"PIN pad CanDoSecurityCodeEntry: {pinPad.CanDoSecurityCodeEntry}");
            Log.Debug($"PIN pad CanDoSignatureEntry: {pinPad.CanDoSignatureEntry}");
            Log.Debug($"PIN pad CanDoSwipedCardEntry: {pinPad.CanDoSwipedCardEntry}");
            Log.Debug($"PIN pad CanDoTipEntry: {pinPad.CanDoTipEntry}");
            Log.Debug($"PIN pad CanDoTipSelection: {pinPad.CanDoTipSelection}");
            Log.Debug($"PIN pad CanDoTotalConfirmation: {pinPad.CanDoTotalConfirmation}");
            Log.Debug($"PIN pad CanDoYesNo: {pinPad.CanDoYesNo}");
            if (pinPad is PinPad)
            {
                Log.Debug($"PIN pad CanDoInputEntry: {(pinPad as PinPad)?.CanDoInputEntry}");
            }
        }

        /// <summary>
        /// TCP/IP path; unlike the serial path, it logs neither the settings nor the capabilities.
        /// </summary>
        private IPinPad Create(PinPadType type, string address, int port)
        {
            var transport = PinPadTransportFactory.Create(type, address, port);
            var pinPad = this.Create(type, transport);
            return pinPad;
        }
    }
}
