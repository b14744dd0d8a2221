/*
 * Describes how to reach and drive a PIN pad over a serial port or IP. Raw XML values are kept as
 * strings in Backing properties, and read-only properties convert them with defaults on each read,
 * so a malformed number never fails deserialization. The Get methods turn string settings into
 * System.IO.Ports enums or a reboot time and throw PinPadDriverException on bad input. Both
 * validation methods gather every problem into one message instead of stopping at the first.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Configuration
{
    public class PinPadConfig : CloneShallowBase<PinPadConfig>, IConfigSection
    {
        /// <summary>
        /// Parsed on every read; 9600 is the fallback handed to ToIntWithDefault, just as 8 is for
        /// DataBits and 60000 for UserInputTimeout.
        /// </summary>
        public int BaudRate => BaudRateBacking.ToIntWithDefault(9600);

        [XmlElement("baudRate")]
        public string BaudRateBacking { get; set; }

        [XmlElement("comPort")]
        public string ComPort { get; set; }

        /// <summary>
        /// Contactless flags follow the same string-backed pattern, so a missing element yields
        /// whatever ToBoolWithDefault returns when given no argument.
        /// </summary>
        public bool IsContactlessMsdEntryAllowed => IsContactlessMsdEntryAllowedBacking.ToBoolWithDefault();

        [XmlElement("isContactlessMsdEntryAllowed")]
        public string IsContactlessMsdEntryAllowedBacking { get; set; }

        public bool IsContactlessEmvEntryAllowed => IsContactlessEmvEntryAllowedBacking.ToBoolWithDefault();

        [XmlElement("isContactlessEmvEntryAllowed")]
        public string IsContactlessEmvEntryAllowedBacking { get; set; }

        public int DataBits => DataBitsBacking.ToIntWithDefault(8);

        [XmlElement("dataBits")]
        public string DataBitsBacking { get; set; }

        [XmlElement("driver")]
        public string Driver { get; set; }

        [XmlElement("handshake")]
        public string Handshake { get; set; }

        [XmlElement("ipAddress")]
        public string IpAddress { get; set; }

        [XmlElement("serialNumber")]
        public string SerialNumber { get; set; }

        [XmlElement("model")]
        public string Model { get; set; }

        [XmlElement("macAddress")]
        public string MacAddress { get; set; }

        /// <summary>
        /// Uses the extension's own default, and IsIpCommunicationConfigurationValid rejects any
        /// result outside 1 to 65535.
        /// </summary>
        public int IpPort => IpPortBacking.ToIntWithDefault();

        [XmlElement("ipPort")]
        public string IpPortBacking { get; set; }

        [XmlElement("idleScreen")]
        public PinPadIdleScreenConfig IdleScreen { get; set; }

        [XmlElement("isUnattended")]
        public string IsUnattendedBacking { get; set; }

        public bool IsUnattended => IsUnattendedBacking.ToBoolWithDefault();

        [XmlElement("ExternalAidSelection")]
        public string ExternalAidSelection { get; set; }

        [XmlElement("userInputTimeout")]
        public string UserInputTimeoutBacking { get; set; }

        public int UserInputTimeout => UserInputTimeoutBacking.ToIntWithDefault(60000);

        [XmlElement("isDisplayCustomAidScreen")]
        public string IsDisplayCustomAidScreenBacking { get; set; }

        public bool IsDisplayCustomAidScreen => IsDisplayCustomAidScreenBacking.ToBoolWithDefault();

        [XmlElement("preferredAid")]
        public string PreferredAidBacking { get; set; }

        public int PreferredAid => PreferredAidBacking.ToIntWithDefault();

        /// <summary>
        /// Because XmlElement is applied to a List, each attachedDevices element becomes one entry
        /// with no wrapping parent element.
        /// </summary>
        [XmlElement("attachedDevices")]
        public List<AttachedDeviceHolder> AttachedDevices { get; set; }

        [XmlElement("isInteractiveMode")]
        public string IsInteractiveModeBacking { get; set; }

        /// <summary>
        /// Interactive mode and manual entry fall back to true, unlike the other flags, which use
        /// the extension's default.
        /// </summary>
        public bool IsInteractiveMode => IsInteractiveModeBacking.ToBoolWithDefault(true);

        [XmlElement("isManualEntryAllowed")]
        public string IsManualEntryAllowedBacking { get; set; }

        public bool IsManualEntryAllowed => IsManualEntryAllowedBacking.ToBoolWithDefault(true);

        [XmlElement("parity")]
        public string Parity { get; set; }

        [XmlElement("stopBits")]
        public string StopBits { get; set; }

        [XmlElement("terminalType")]
        public string TerminalType { get; set; }

        [XmlElement("rebootTime")]
        public string RebootTimeBacking { get; set; }

        /// <summary>
        /// Returns null when no reboot time is set. A FormatException from ToRebootTime is rethrown
        /// as PinPadDriverException naming the HH:MM or HHMM format, and any other exception passes
        /// through unchanged.
        /// </summary>
        public TimeSpan? GetRebootTime()
        {
            if (string.IsNullOrEmpty(RebootTimeBacking))
                return null;

            try
            {
                return RebootTimeBacking.ToRebootTime();
            }
            catch (FormatException)
            {
                throw new PinPadDriverException($"Configured reboot time {RebootTimeBacking} is invalid. Reboot time needs to be specified in the 24 hour HH:MM or HHMM format");
            }
        }

        /// <summary>
        /// Accepts only None, RequestToSend and XOnXOff, ignoring case, so "XONXOFF" gives
        /// Handshake.XOnXOff. RequestToSendXOnXOff, null and empty values all reach the else branch
        /// and throw.
        /// </summary>
        public Handshake GetHandshake()
        {
            Log.Trace("Parsing PIN pad configuration Handshake into an enumeration.");
            Handshake handshake;

            if (string.Equals(Handshake, "none", StringComparison.OrdinalIgnoreCase))
            {
                handshake = System.IO.Ports.Handshake.None;
            }
            else if (string.Equals(Handshake, "requesttosend", StringComparison.OrdinalIgnoreCase))
            {
                handshake = System.IO.Ports.Handshake.RequestToSend;
            }
            else if (string.Equals(Handshake, "xonxoff", StringComparison.OrdinalIgnoreCase))
            {
                handshake = System.IO.Ports.Handshake.XOnXOff;
            }
            else
            {
                throw new PinPadDriverException($"Could not parse the value [{Handshake}] into a valid Handshake enumeration value. Valid values are: NONE, RequestToSend, XONXOFF");
            }

            return handshake;
        }

        public Parity GetParity()
        {
            Log.Trace("Parsing PIN pad configuration Parity into an enumeration.");
        
            // Enum.TryParse with ignoreCase turns "odd" into Parity.Odd and also accepts numeric
            // strings, even ones matching no member. Null or unknown text throws
            // PinPadDriverException.
            if (!Enum.TryParse(Parity, true, out Parity convertedParity))
            {
                throw new PinPadDriverException($"Could not parse the value [{Parity}] into a valid Parity enumeration value. Valid values are: Even, Mark, None, Odd, Space.");
            }

            return convertedParity;
        }

        public StopBits GetStopBits()
        {
            Log.Trace("Parsing PIN pad configuration StopBits into an enumeration.");

            // Parsed the same way as parity, so "one" gives StopBits.One, and null or unknown text
            // throws.
            if (!Enum.TryParse(StopBits, true, out StopBits bits))
            {
                throw new PinPadDriverException($"Could not parse the value [{StopBits}] into a valid StopBit enumeration value. Valid values are: None, One, OnePointFive, Two .");
            }

            return bits;
        }

        /// <summary>
        /// Errors accumulate one per line instead of returning at the first failure, and
        /// validationErrors is empty only when every check passes.
        /// </summary>
        public bool IsIpCommunicationConfigurationValid(out string validationErrors)
        {
            Log.Trace("Checking the PIN pad configuration to see if it contains a valid IP communication configuration.");

            // Dev Virtual device
            if (string.Equals(Driver, "virtual", StringComparison.OrdinalIgnoreCase))
            {
                // A virtual driver skips every other check, including the port range.
                validationErrors = string.Empty;
                return true;
            }

            var errorBuilder = new StringBuilder();
            var isValid = true;

            if (string.IsNullOrWhiteSpace(Driver))
            {
                errorBuilder.AppendLine("IP PIN pad no driver is specified.");
                isValid = false;
            }

            if (!string.IsNullOrEmpty(IpAddress))
            {
                // A blank address is not an error here. A parsed address must also format back to
                // exactly the configured text, so a short or padded form that parses but prints
                // differently is rejected.
                if (!IPAddress.TryParse(IpAddress, out var parsedIpAddress))
                {
                    errorBuilder.AppendFormat("Invalid IP Address: {0}{1}", IpAddress, Environment.NewLine);
                    isValid = false;
                }
                else if (parsedIpAddress.ToString() != IpAddress)
                {
                    errorBuilder.AppendFormat("The parsed IP address is different than the given IP address. Original: [{0}], Parsed: [{1}]{2} ", IpAddress, parsedIpAddress, Environment.NewLine);
                    isValid = false;
                }
            }

            // This range check runs for every non-virtual driver, whether or not an address is
            // set, and re-reads IpPort from its backing string.
            if (IpPort < 1 || IpPort > 65535)
            {
                errorBuilder.AppendFormat("IP Port must be between 1 and 65535. It is currently set to: {0}{1}", IpPort, Environment.NewLine);
                isValid = false;
            }

            validationErrors = errorBuilder.ToString();
            return isValid;
        }

        /// <summary>
        /// A blank ComPort yields the single error "COM port not configured." and skips the rest.
        /// Otherwise data bits, baud rate, handshake, parity and stop bits are all checked, and
        /// each failure adds its own line.
        /// </summary>
        public bool IsSerialCommunicationConfigurationValid(out string validationErrors)
        {
            Log.Trace("Checking the PIN pad configuration to see if it contains a valid Serial Port communication configuration.");

            var errorBuilder = new StringBuilder();
            var isValid = true;

            if (!string.IsNullOrWhiteSpace(ComPort))
            {
                // Validate DataBits
                if (DataBits != 7 && DataBits != 8)
                {
                    // DataBits falls back to the 8 passed to ToIntWithDefault, so only an explicit
                    // value other than 7 or 8 fails.
                    isValid = false;
                    errorBuilder.AppendLine("Invalid DataBits. Data bits should be 7 or 8");
                }

                // Validate BaudRate
                var allowedBaudRates = new[] { 75, 110, 300, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
                // Only these exact rates pass, so 14400, for example, is rejected.
                if (!allowedBaudRates.Contains(BaudRate))
                {
                    isValid = false;
                    errorBuilder.AppendLine("Invalid baud rate. Valid baud rates are: " + string.Join(",", allowedBaudRates));
                }

                // Validate Handshake
                try
                {
                    // The parsed value is discarded, and the call is made only for its
                    // PinPadDriverException, whose message becomes an error line.
                    var _ = GetHandshake();
                }
                catch (PinPadDriverException pde)
                {
                    isValid = false;
                    errorBuilder.AppendLine(pde.Message);
                }

                // Validate Parity
                try
                {
                    var _ = GetParity();
                }
                catch (PinPadDriverException pde)
                {
                    isValid = false;
                    errorBuilder.AppendLine(pde.Message);
                }

                // Validate StopBits
                try
                {
                    var _ = GetStopBits();
                }
                catch (PinPadDriverException pde)
                {
                    isValid = false;
                    errorBuilder.AppendLine(pde.Message);
                }
            }
            else
            {
                errorBuilder.AppendLine("COM port not configured.");
                isValid = false;
            }

            validationErrors = errorBuilder.ToString();
            return isValid;
        }
    }

    /// <summary>
    /// Idle-screen message and image settings for the PIN pad, kept as raw XML strings.
    /// </summary>
    public class PinPadIdleScreenConfig : CloneShallowBase<PinPadIdleScreenConfig>, IConfigSection
    {
        [XmlElement("message")]
        public string Message { get; set; }
        [XmlElement("image")]
        public string Image { get; set; }
    }
}
