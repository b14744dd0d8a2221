/*
 * Describes the serial-port settings of a PIN pad, serialized as "serial". Every member is marked
 * required in the data contract. Stop bits and handshake are nullable enums with listed allowable
 * values, while port, data bits, parity and baud rate are free-form strings constrained only by
 * documented lengths and value lists.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name="serial")]
    public class Serial
    {
        [DataMember(Name = "comPort", IsRequired = true)]
        [Description("Name of serial device to which the PIN pad is attached (e.g. COM1, /dev/tty1, etc).")]
        [Parameters(Max = "6")]
        public string ComPort { get; set; }

        /// <summary>
        /// A single character, enough for a data-bit count such as 7 or 8.
        /// </summary>
        [DataMember(Name = "dataBits", IsRequired = true)]
        [Description("If the PIN pad is connected via serial device, the data bit setting.")]
        [Parameters(Max = "1")]
        public string DataBits { get; set; }

        [DataMember(Name = "parity", IsRequired = true)]
        [Description("If the PIN pad is connected via serial device, the parity setting.")]
        [Parameters(Max = "16")]
        public string Parity { get; set; }

        /// <summary>
        /// Nullable, so an unset value serializes as absent rather than as the first enum member.
        /// </summary>
        [DataMember(Name = "stopBits", IsRequired = true)]
        [Description("If the PIN pad is connected via serial device, the stop bits setting: None, One, OnePointFive, Two.  ")]
        [ApiAllowableValues("StopBits", typeof(StopBitTypes))]
        [Parameters(Max = "32")]
        public StopBitTypes? StopBits { get; set; }

        [DataMember(Name = "handshake", IsRequired = true)]
        [Description("If the PIN pad is connected via serial device, the handshake setting: 'None', 'RequestToSend', 'XonXoff'.")]
        [ApiAllowableValues("Handshake", typeof(HandshakeTypes))]
        [Parameters(Max = "32")]
        public HandshakeTypes? Handshake { get; set; }

        /// <summary>
        /// Kept as a string; the largest listed rate, "115200", is six characters and within the
        /// limit of 10.
        /// </summary>
        [DataMember(Name = "baudRate", IsRequired = true)]
        [Description("Baud rate of serial communications.")]
        [ApiAllowableValues("BaudRate", new[] { "75", "110", "300", "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" })]
        [Parameters(Max = "10")]
        public string BaudRate { get; set; }
    }
}
