using System;
using System.IO.Ports;
using System.Text;
using System.Xml.Serialization;

using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Common;
using System.Collections.Generic;
using TriPos.Shared.Logging;
using System.Linq;
using System.Net;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    ///     This class represents the PIN pad configuration.
    /// </summary>
    public class PinPadConfig : CloneShallowBase<PinPadConfig>, IConfigSection
    {
        /// <summary>
        /// Text that ToIntWithDefault cannot read falls back to 9600 rather than failing; serial
        /// validation then checks the result against the allowed rates.
        /// </summary>
        public int BaudRate { get { return this.BaudRateBacking.ToIntWithDefault(9600); } }
        
        /// <summary>
        ///     Gets or sets the backing field for BAUD Rate
        /// </summary>
        [XmlElement("baudRate")]
        public string BaudRateBacking { get; set; }

        /// <summary>
        ///     Gets or sets the COM port.
        /// </summary>
        [XmlElement("comPort")]
        public string ComPort { get; set; }

        /// <summary>
        /// Each Xxx property pairs with an XxxBacking string so bad or missing XML text yields a
        /// default instead of a deserialization error; here the default is false.
        /// </summary>
        public bool IsContactlessMsdEntryAllowed { get { return this.IsContactlessMsdEntryAllowedBacking.ToBoolWithDefault(defaultValue: false); } }
        /// <summary>
        ///     Gets or sets a value indicating whether contactless MSD is allowed.
        /// </summary>
        [XmlElement("isContactlessMsdEntryAllowed")]
        public string IsContactlessMsdEntryAllowedBacking { get; set; }

        /// <summary>
        /// Defaults to true, so the confirm total screen is shown unless the setting explicitly
        /// disables it.
        /// </summary>
        public bool IsConfirmTotalAmountScreenDisplayed { get { return this.IsConfirmTotalAmountScreenDisplayedBacking.ToBoolWithDefault(defaultValue: true); } }

        /// <summary>
        ///     Gets or sets a value indicating whether to display the confirm total screen.
        /// </summary>
        [XmlElement("isConfirmTotalAmountScreenDisplayed")]
        public string IsConfirmTotalAmountScreenDisplayedBacking { get; set; }

        public bool IsConfirmCreditSurchargeScreenDisplayed { get { return this.IsConfirmCreditSurchargeScreenDisplayedBacking.ToBoolWithDefault(defaultValue: false); } }

        /// <summary>
        ///     Gets or sets a value indicating whether to display the confirm credit surcharge screen.
        /// </summary>
        [XmlElement("isConfirmCreditSurchargeScreenDisplayed")]
        public string IsConfirmCreditSurchargeScreenDisplayedBacking { get; set; }

        public bool IsContactlessEmvEntryAllowed { get { return this.IsContactlessEmvEntryAllowedBacking.ToBoolWithDefault(defaultValue: false); } }
        /// <summary>
        ///     Gets or sets a value indicating whether contactless EMV is allowed.
        /// </summary>
        [XmlElement("isContactlessEmvEntryAllowed")]        
        public string IsContactlessEmvEntryAllowedBacking { get; set; }

        /// <summary>
        /// Defaults to 8; serial validation accepts only 7 or 8.
        /// </summary>
        public int DataBits => this.DataBitsBacking.ToIntWithDefault(defaultValue: 8);
        /// <summary>
        ///     Gets or sets the data bits.
        /// </summary>
        [XmlElement("dataBits")]
        public string DataBitsBacking { get; set; }

        /// <summary>
        ///     Gets or sets the driver.
        /// </summary>
        [XmlElement("driver")]
        public string Driver { get; set; }

        /// <summary>
        ///     Gets or sets the Handshake.
        /// </summary>
        [XmlElement("handshake")]
        public string Handshake { get; set; }

        /// <summary>
        ///     Gets or sets the IP address.
        /// </summary>
        [XmlElement("ipAddress")]
        public string IpAddress { get; set; }

        /// <summary>
        ///     Gets or sets the pin pad Serial Number. For IP based devices, this is the same as model (Ingenico IPP350)
        /// </summary>
        [XmlElement("serialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the Model number of the pin pad. This is the unique id for the virtual pinpad
        /// </summary>
        [XmlElement("model")]
        public string Model { get; set; }

        /// <summary>
        ///     Gets or sets the pinpad MAC address.
        /// </summary>
        [XmlElement("macAddress")]
        public string MacAddress { get; set; }

        /// <summary>
        /// Defaults to 0, which IP validation rejects, so a missing port always fails the IP check
        /// for non-virtual drivers.
        /// </summary>
        public int IpPort => this.IpPortBacking.ToIntWithDefault(defaultValue: 0);
        /// <summary>
        ///     Gets or sets the IP port that the PIN pad is listening on.
        /// </summary>
        [XmlElement("ipPort")]
        public string IpPortBacking { get; set; }

        public bool IsUnattended => this.IsUnattendedBacking.ToBoolWithDefault(defaultValue: false);
        /// <summary>
        ///     Gets or sets a value indicating whether the PIN pad is unattended.
        /// </summary>
        [XmlElement("isUnattended")]
        public string IsUnattendedBacking { get; set; }

        /// <summary>
        ///     Gets or sets the external AID selection.
        /// </summary>
        [XmlElement("ExternalAidSelection")]
        public string ExternalAidSelection { get; set; }

        /// <summary>
        /// Defaults to 60000 when unset or unreadable.
        /// </summary>
        public int UserInputTimeout => this.UserInputTimeoutBacking.ToIntWithDefault(defaultValue: 60000);
        /// <summary>
        ///     Gets or sets the PIN pad user input timeout.
        /// </summary>
        [XmlElement("userInputTimeout")]
        public string UserInputTimeoutBacking { get; set; }

        public int CardReadTimeout => this.CardReadTimeoutBacking.ToIntWithDefault(defaultValue: 0);
        /// <summary>
        ///     Gets or sets the pin pad card read timeout.
        /// </summary>
        [XmlElement("cardReadTimeout")]
        public string CardReadTimeoutBacking { get; set; }

        public bool IsDisplayCustomAidScreen => this.IsDisplayCustomAidScreenBacking.ToBoolWithDefault(defaultValue: false);
        /// <summary>
        ///     Gets or sets the custom AID selection screen.
        /// </summary>
        [XmlElement("isDisplayCustomAidScreen")]
        public string IsDisplayCustomAidScreenBacking { get; set; }

        public int PreferredAid { get { return this.PreferredAidBacking.ToIntWithDefault(0); } }
        /// <summary>
        ///     Gets or sets the preferred AID.
        /// </summary>
        [XmlElement("preferredAid")]
        public string PreferredAidBacking { get; set; }

        /// <summary>
        /// Interactive mode and manual entry both default to true when the setting is absent.
        /// </summary>
        public bool IsInteractiveMode => this.IsInteractiveModeBacking.ToBoolWithDefault(defaultValue: true);
        /// <summary>
        ///     Gets or sets a value indicating whether the PIN pad is in interactive mode.
        /// </summary>
        [XmlElement("isInteractiveMode")]
        public string IsInteractiveModeBacking { get; set; }

        public bool IsManualEntryAllowed => this.IsManualEntryAllowedBacking.ToBoolWithDefault(defaultValue: true);
        /// <summary>
        ///     Gets or sets a value indicating whether the PIN pad is a manual gateway.
        /// </summary>
        [XmlElement("isManualEntryAllowed")]
        public string IsManualEntryAllowedBacking { get; set; }

        /// <summary>
        ///     Gets or sets the parity.
        /// </summary>
        [XmlElement("parity")]
        public string Parity { get; set; }

        /// <summary>
        ///     Gets or sets the stop intBits.
        /// </summary>
        [XmlElement("stopBits")]
        public string StopBits { get; set; }

        /// <summary>
        ///     Gets or sets the terminal type.
        /// </summary>
        [XmlElement("terminalType")]
        public string TerminalType { get; set; }

        /// <summary>
        /// Stored as text and parsed only on demand by GetRebootTime, so an invalid value does not
        /// fail loading the file.
        /// </summary>
        [XmlElement("rebootTime")]
        public string RebootTimeBacking { get; set; }

        /// <summary>
        ///     Gets or sets the idle screen configuratio
        /// </summary>
        [XmlElement("idleScreen")]
        public PinPadIdleScreenConfig IdleScreen { get; set; }


        /// <summary>
        /// Gets or sets the attached devices.
        /// </summary>
        [XmlElement("attachedDevices")]
        public List<AttachedDeviceHolder> AttachedDevices { get; set; }

        /// <summary>
        /// Parses the DailyReboot time for the PinPad
        /// </summary>
        /// <returns>the time the pinpad is configured to reboot every day</returns>
        /// <exception cref="PinPadDriverException">if the configured Reboot value is not a valid reboot time before 11:59:59 pm</exception>
        public TimeSpan? GetRebootTime()
        {
            TimeSpan? rebootTime;
            // Null or empty means no daily reboot is configured; this returns null rather than
            // throwing.
            if (string.IsNullOrEmpty(this.RebootTimeBacking))
            {
                rebootTime = null;
                return rebootTime;
            }
            try
            {
                rebootTime = this.RebootTimeBacking.ToRebootTime();
            }
            catch (FormatException)
            {
                // Only FormatException is translated; other exceptions from ToRebootTime pass
                // through unchanged.
                throw new PinPadDriverException($"Configured reboot time {this.RebootTimeBacking} is invalid. Reboot time needs to be specified in the 24 hour HH:MM or HHMM format");
            }
            return rebootTime;
        }

        /// <summary>
        ///     Parse the Handshake string value into an enum.
        /// </summary>
        /// <returns>The handshake.</returns>
        /// <exception cref="PinPadDriverException">Could not parse Hand shake into an enumeration. Please check this configuration value.</exception>
        public Handshake GetHandshake()
        {
            Log.Trace($"Parsing PIN pad configuration Handshake into an enumeration.");
            Handshake rtnHandshake;

            // A missing handshake element matches no value and is reported as a
            // PinPadDriverException.
            if (string.Equals(Handshake, "none", StringComparison.OrdinalIgnoreCase))
            {
                rtnHandshake = System.IO.Ports.Handshake.None;
            }
            else if (string.Equals(Handshake, "requesttosend", StringComparison.OrdinalIgnoreCase))
            {
                rtnHandshake = System.IO.Ports.Handshake.RequestToSend;
            }
            else if (string.Equals(Handshake, "xonxoff", StringComparison.OrdinalIgnoreCase))
            {
                rtnHandshake = System.IO.Ports.Handshake.XOnXOff;
            }
            else
            {
                // RequestToSendXOnXOff has no match here, so that value is reported as invalid.
                throw new PinPadDriverException($"Could not parse the value [{Handshake}] into a valid Handshake enumeration value. Valid values are: NONE, RequestToSend, XONXOFF");
            }

            return rtnHandshake;
        }

        /// <summary>
        ///     Parses the Parity enumeration.
        /// </summary>
        /// <returns>The parity.</returns>
        /// <exception cref="PinPadDriverException">Could not parse the Parity into an enumeration.</exception>
        public Parity GetParity()
        {
            Log.Trace($"Parsing PIN pad configuration Parity into an enumeration.");
            Parity rtnParity;
            // Enum.TryParse also accepts numeric strings, so "2" parses even though it is not a
            // listed name.
            if (!Enum.TryParse(this.Parity, ignoreCase: true, result: out rtnParity))
            {
                throw new PinPadDriverException($"Could not parse the value [{Parity}] into a valid Parity enumeration value. Valid values are: Even, Mark, None, Odd, Space.");
            }
            return rtnParity;
        }

        /// <summary>
        ///     Parses the StopBits enumeration.
        /// </summary>
        /// <returns>The stop bits.</returns>
        /// <exception cref="PinPadDriverException">Could not parse the StopBits into an enumeration.</exception>
        public StopBits GetStopBits()
        {
            Log.Trace($"Parsing PIN pad configuration StopBits into an enumeration.");
            StopBits rtnStopBits;
            if (!Enum.TryParse(StopBits, ignoreCase: true, result: out rtnStopBits))
            {
                throw new PinPadDriverException($"Could not parse the value [{StopBits}] into a valid StopBit enumeration value. Valid values are: None, One, OnePointFive, Two .");
            }
            return rtnStopBits;
        }

        /// <summary>
        /// Validates that the Pin pad configuration is correct for IP based communication.
        /// </summary>
        /// <param name="validationErrors"></param>
        /// <returns></returns>
        public bool IsIpCommunicationConfigurationValid(out string validationErrors)
        {
            Log.Trace("Checking the PIN pad configuration to see if it contains a valid IP communication configuration.");
            // A virtual driver skips every IP check and always reports valid with empty errors.
            if (string.Equals(this.Driver, "virtual", StringComparison.OrdinalIgnoreCase))
            {
                //If the device is virtual there is no point in validating the IP communication values.
                validationErrors = string.Empty;
                return true;
            }

            StringBuilder sb = new StringBuilder();
            bool isValid = true;

            //Make sure that a driver name is specified.
            if (string.IsNullOrWhiteSpace(this.Driver))
            {
                sb.AppendLine("IP PIN pad no driver is specified.");
                isValid = false;
            }

            // An empty address is not reported; only a non-empty value that fails to parse or
            // round-trip is an error.
            if (!string.IsNullOrEmpty(this.IpAddress))
            {
                IPAddress address;
                if (IPAddress.TryParse(this.IpAddress, out address))
                {
                    if (address.ToString() != this.IpAddress)
                    {
                        sb.AppendFormat("The parsed IP address is different than the given IP address. Original: [{0}], Parsed: [{1}]{2} ", this.IpAddress, address, Environment.NewLine);
                        isValid = false;
                    }
                }
                else
                {
                    sb.AppendFormat("Invalid IP Address: {0}{1}", this.IpAddress, Environment.NewLine);
                    isValid = false;
                }
            }

            // The port range is checked even when no address is set.
            if (this.IpPort < 1 || this.IpPort > 65535)
            {
                sb.AppendFormat("IP Port must be between 1 and 65535. It is currently set to: {0}{1}", this.IpPort, Environment.NewLine);
                isValid = false;
            }

            validationErrors = sb.ToString();
            return isValid;
        }

        /// <summary>
        /// Validates that the PIN pad configuration is valid for serial communication.
        /// </summary>
        /// <param name="validationErrors"></param>
        /// <returns></returns>
        public bool IsSerialCommunicationConfigurationValid(out string validationErrors)
        {
            Log.Trace("Checking the PIN pad configuration to see if it contains a valid Serial Port communication configuration.");
            StringBuilder sb = new StringBuilder();
            bool isValid = true;

            // Every serial check runs and appends its own message, so the caller gets all problems
            // at once rather than only the first.
            if (!string.IsNullOrWhiteSpace(this.ComPort))
            {
                //Make sure that the data bits are set to 7 or 8
                if (this.DataBits != 7 && this.DataBits != 8)
                {
                    isValid = false;
                    sb.AppendLine("Invalid DataBits. Data bits should be 7 or 8");
                }

                //Make sure that the baud rate is valid
                int[] baudRates = { 75, 110, 300, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
                // Any rate not in this list fails, including ones the port hardware might accept.
                if (!baudRates.Contains(this.BaudRate))
                {
                    isValid = false;
                    sb.AppendLine($"Invalid baud rate. Valid baud rates are: {string.Join(",", baudRates)}");
                }

                //Check to see if the Handshake is OK to parse
                try
                {
                    // Called only for the side effect of throwing on a bad value; the parsed
                    // result is discarded.
                    this.GetHandshake();
                }
                catch (PinPadDriverException e)
                {
                    isValid = false;
                    sb.AppendLine(e.Message);
                }

                //Check to see if parity is OK to parse
                try
                {
                    this.GetParity();
                }
                catch (PinPadDriverException e)
                {
                    isValid = false;
                    sb.AppendLine(e.Message);
                }

                //Check to see if stopbits is OK to parse
                try
                {
                    this.GetStopBits();
                }
                catch (PinPadDriverException e)
                {
                    isValid = false;
                    sb.AppendLine(e.Message);
                }
            }
            else
            {
                sb.AppendLine("COM port not configured.");
                isValid = false;
            }

            validationErrors = sb.ToString();
            return isValid;
        }
    }

    /// <summary>
    /// Text and image shown on the PIN pad when idle; both are plain strings with no validation
    /// here.
    /// </summary>
    public class PinPadIdleScreenConfig : CloneShallowBase<PinPadIdleScreenConfig>, IConfigSection
    {
        /// <summary>
        ///     idle message
        /// </summary>
        [XmlElement("message")]
        public string Message { get; set; }

        /// <summary>
        ///     idle screen image
        /// </summary>
        [XmlElement("image")]
        public string Image { get; set; }
    }
}
