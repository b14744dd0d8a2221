/*
 * Describes a PIN pad's configuration as a serializable property bag with no behavior. It holds
 * the device type and driver, serial port settings, IP address and port, the entry and screen
 * options, and an idle-screen setting. Only members marked DataMember use the listed wire names.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Configuration;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "pinpad")]
    public class Pinpad
    {
        /// <summary>
        /// Carried as a raw integer, so clients see a number rather than one of the names given in
        /// the description.
        /// </summary>
        [DataMember(Name = "terminalType")]
        [Description("The terminal type: Unknown, PointOfSale, ECommerce, Moto, FuelPump, Atm")]
        [Parameters(Max = "32")]
        public int TerminalType { get; set; }

        [DataMember(Name = "driver")]
        [Description("Driver values can be: Null, VeriFoneXpi, VeriFoneCXpi, VerifoneFormAgentXpi, IngenicoRba")]
        [Parameters(Max = "50")]
        public string Driver { get; set; }

        /// <summary>
        /// The model holds both the serial settings (ComPort through BaudRate) and the IP settings
        /// (IpAddress, IpPort). It does not enforce which set is filled in or check that both are
        /// not filled.
        /// </summary>
        [DataMember(Name = "comPort")]
        [Description("If the PIN pad is not connected via IP, name of serial device to which the PIN pad is attached (e.g. COM1, /dev/tty1, etc).")]
        [Parameters(Max = "6")]
        public string ComPort { get; set; }

        [DataMember(Name = "dataBits")]
        [Description("If the PIN pad is connected via serial device, the data bit setting.")]
        [Parameters(Max = "1")]
        public int DataBits { get; set; }

        [DataMember(Name = "parity")]
        [Description("If the PIN pad is connected via serial device, the parity setting.")]
        [Parameters(Max = "16")]
        public string Parity { get; set; }

        [DataMember(Name = "stopBits")]
        [Description("If the PIN pad is connected via serial device, the stop bits setting: None, One, OnePointFive, Two.")]
        [Parameters(Max = "32")]
        public string StopBits { get; set; }

        [DataMember(Name = "handshake")]
        [Description("If the PIN pad is connected via serial device, the handshake setting: 'None', 'RequestToSend', 'XonXoff'.")]
        [Parameters(Max = "32")]
        public string Handshake { get; set; }

        /// <summary>
        /// The list of valid rates is documentation only; any integer can be stored here.
        /// </summary>
        [DataMember(Name = "baudRate")]
        [Description("Baud rate of serial communications. Valid values are: 75, 110, 300, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200.")]
        [Parameters(Max = "10")]
        public int BaudRate { get; set; }

        [DataMember(Name = "isManualEntryAllowed")]
        [Description("Set to true to allow manual entry of card account numbers on the PIN pad.")]
        [Parameters(Max = "5")]
        public bool IsManualEntryAllowed { get; set; }

        [DataMember(Name = "isContactlessMsdEntryAllowed")]
        [Description("Set to true to allow contactless entry.")]
        [Parameters(Max = "5")]
        public bool IsContactlessMsdEntryAllowed { get; set; }

        /// <summary>
        /// DefaultParam only documents a default. The property itself is a plain bool that starts
        /// false until assigned.
        /// </summary>
        [DataMember(Name = "isConfirmTotalAmountScreenDisplayed")]
        [Description("Set to false to ignore confirm total amount screen.")]
        [Parameters(Max = "5", DefaultParam = "true")]
        public bool IsConfirmTotalAmountScreenDisplayed { get; set; }

        [DataMember(Name = "isConfirmCreditSurchargeScreenDisplayed")]
        [Description("Set to true to display confirm credit surcharge amount screen.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool IsConfirmCreditSurchargeScreenDisplayed { get; set; }

        /// <summary>
        /// This member has no Parameters attribute, unlike its neighbours, so no Max is documented
        /// for it.
        /// </summary>
        [DataMember(Name = "isContactlessEmvEntryAllowed")]
        [Description("Set to true to allow contactless entry.")]
        public bool IsContactlessEmvEntryAllowed { get; set; }

        /// <summary>
        /// A Max of 45 covers the longest textual IPv6 form, an IPv4-mapped address, as well as any
        /// IPv4 address.
        /// </summary>
        [DataMember(Name = "ipAddress")]
        [Description("IP address that is used if not connected to serial device")]
        [Parameters(Max = "45")]
        public string IpAddress { get; set; }

        /// <summary>
        /// A Max of five digits covers the highest TCP port, 65535.
        /// </summary>
        [DataMember(Name = "ipPort")]
        [Description("Port associated to IpAddress")]
        [Parameters(Max = "5")]
        public int IpPort { get; set; }

        /// <summary>
        /// Serialized as a nested object, and null when no idle-screen setting has been assigned.
        /// </summary>
        [DataMember(Name = "idleScreen")]
        [Description("Message or image to display on the PIN pad when it is idle")]
        public PinPadIdleScreenConfig IdleScreen { get; set; }

        [DataMember(Name = "isUnattended")]
        [Description("Boolean value to indicate if the PIN pad is an unattended device.")]
        [Parameters(Max = "5")]
        public bool IsUnattended { get; set; }
    }
}
