/*
 * Adds IP device properties to the lane request and copies the device's address and port onto the
 * LaneSetting built by the base mapping.
 */
using TriPos.SelfHostService.swagger;
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using TriPos.Pipeline.Settings.Models;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "baseIpLaneRequest")]
    public class BaseIpLaneRequest : BaseLaneRequest
    {
        public BaseIpLaneRequest()
        {
            // A newly constructed request already holds an Ip object, which MapToLaneSetting reads
            // without a null check.
            Ip = new Ip();
        }

        [DataMember(Name = "ip", IsRequired = true)]
        [Description("Collection of IP device properties.")]
        public Ip Ip { get; set; }

        internal override LaneSetting MapToLaneSetting()
        {
            // The base call fills every common lane field first, and this override then adds only
            // the IP fields to that same object.
            var laneSetting = base.MapToLaneSetting();
            laneSetting.IpAddress = Ip.Address;
            laneSetting.IpPort = Ip.Port;

            return laneSetting;
        }
    }
}
