/*
 * Adds serial port properties to the lane request and copies them, along with the request ID, onto
 * the LaneSetting built by the base mapping.
 */
using ServiceStack.DataAnnotations;
using System.IO.Ports;
using System.Runtime.Serialization;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Extensions;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "baseSerialLaneRequest")]
    public class BaseSerialLaneRequest : BaseLaneRequest
    {
        public BaseSerialLaneRequest()
        {
            // A newly constructed request already holds a Serial object, which MapToLaneSetting
            // reads without a null check.
            Serial = new Serial();
        }

        [DataMember(Name = "serial", IsRequired = true)]
        [Description("Collection of Serial device properties")]
        [Parameters(Max = "", DefaultParam = "")]
        public Serial Serial { get; set; }

        internal override LaneSetting MapToLaneSetting()
        {
            var laneSetting = base.MapToLaneSetting();
            laneSetting.BaudRate = Serial.BaudRate;
            laneSetting.ComPort = Serial.ComPort;
            laneSetting.DataBits = Serial.DataBits;
            laneSetting.Parity = Serial.Parity;
            // Handshake and StopBits are nullable here, and a missing value becomes the
            // System.IO.Ports enum default, Handshake.None or StopBits.None, rather than an error.
            laneSetting.Handshake = Serial.Handshake.HasValue ? Serial.Handshake.Value.ParseToEnum<Handshake>() : default(Handshake);
            laneSetting.StopBits = Serial.StopBits.HasValue ? Serial.StopBits.Value.ParseToEnum<StopBits>() : default(StopBits);
            // Unlike the IP subclass, this mapping also copies RequestId from the base request
            // onto the setting.
            laneSetting.RequestId = RequestId;

            return laneSetting;
        }
    }
}
