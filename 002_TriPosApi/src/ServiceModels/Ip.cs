/*
 * Holds the network endpoint of a PIN pad reached over IP instead of a serial device. The address
 * is a required member and the port an optional one, and both are kept as strings.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [Description("IP address of PIN pad if not connected via serial device.")]
    [DataContract(Name = "ip")]
    public class Ip
    {
        [DataMember(Name = "address", IsRequired = true)]
        [Description("IP address of PIN pad if not connected via serial device.")]
        [Parameters(Max = "45", DefaultParam = "")]
        public string Address { get; set; }

        [DataMember(Name = "port", IsRequired = false)]
        [Description("IP port of PIN pad if not connected via serial device.")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string Port { get; set; }
    }
}
