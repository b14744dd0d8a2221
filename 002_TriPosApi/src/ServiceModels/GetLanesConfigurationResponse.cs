/*
 * Response listing every configured lane, split into IP lanes and serial lanes. The constructor
 * creates both lists empty. The internal fill methods then turn LaneSetting records into lane
 * objects: each creates one lane per setting, copies the fields shared by both kinds through
 * LaneSettingsToLane, sets the transport-specific fields, and appends the lane. Because the fill
 * methods only append, calling one twice with the same settings lists each lane twice. GetApiLinks
 * returns four fixed configuration links, whatever the lists hold.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Utilities;
using TriPos.Api.Common;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Extensions;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Get lanes configuration response.
    /// </summary>
    [DataContract(Name = "getLanesConfigurationResponse")]
    public class GetLanesConfigurationResponse : ApiResponse
    {
        /// <summary>
        /// Get the list of ip lanes.
        /// </summary>
        [DataMember(Name = "ipLanes")]
        [Description("List of IP lanes.")]
        [Parameters(Max = "", DefaultParam = "")]
        public List<IpLane> IpLanes { get; set; }

        /// <summary>
        /// Gets the list of serial lanes.
        /// </summary>
        [DataMember(Name = "serialLanes")]
        [Description("List of serial lanes.")]
        [Parameters(Max = "", DefaultParam = "")]
        public List<SerialLane> SerialLanes { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TriPos.Api.ServiceModels.GetLanesConfigurationResponse" /> class.
        /// </summary>
        /// <param name="webRequest">Request.</param>
        public GetLanesConfigurationResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "getLanesConfigurationResponse";
            // Both lists exist from construction, so the fill methods can Add without null checks
            // and an unfilled response serializes empty arrays.
            IpLanes = new List<IpLane>();
            SerialLanes = new List<SerialLane>();
        }

        /// <summary>
        /// Copies the settings common to IP and serial lanes onto an existing lane. It throws
        /// through ThrowIfArgIsNull when either argument is null.
        /// </summary>
        internal void LaneSettingsToLane(Lane lane, LaneSetting laneSetting)
        {
            lane.ThrowIfArgIsNull(nameof(lane));
            laneSetting.ThrowIfArgIsNull(nameof(laneSetting));

            lane.Description = laneSetting.Description;
            // Driver is stored as a string in the settings and turned into DriverTypes with
            // ParseToEnum. TerminalType and the serial enum fields below are converted the same
            // way.
            lane.Driver = laneSetting.Driver.ParseToEnum<DriverTypes>();
            lane.IsContactlessMsdEntryAllowed = laneSetting.IsContactlessMsdEntryAllowed;
            lane.IsContactlessEmvEntryAllowed = laneSetting.IsContactlessEmvEntryAllowed;
            lane.IsConfirmTotalAmountScreenDisplayed = laneSetting.IsConfirmTotalAmountScreenDisplayed;
            lane.IsConfirmCreditSurchargeScreenDisplayed = laneSetting.IsConfirmCreditSurchargeScreenDisplayed;
            lane.IsManualEntryAllowed = laneSetting.IsManualEntryAllowed;
            lane.LaneId = laneSetting.LaneId;
            lane.TerminalId = laneSetting.TerminalId;
            lane.TerminalType = laneSetting.TerminalType.ParseToEnum<TerminalTypes>();
            lane.IsUnattended = laneSetting.IsUnattended;
            lane.IsDisplayCustomAidScreen = laneSetting.IsDisplayCustomAidScreen;
            lane.UserInputTimeout = laneSetting.UserInputTimeout;
            lane.IdleScreenMessage = laneSetting.IdleScreenMessage;
            lane.IdleScreenImage = laneSetting.IdleScreenImage;
            // The lane exposes the reboot time as text, so the setting's value is converted with
            // its default ToString.
            lane.RebootTime = laneSetting.RebootTime.ToString();
            // A null Store in the settings stays null on the lane. Otherwise a new LaneStore is
            // created that copies only TransactionAmountLimit.
            lane.Store = laneSetting.Store == null ? null : new LaneStore()
            {
                TransactionAmountLimit = laneSetting.Store.TransactionAmountLimit
            };
        }

        internal void LaneSettingsToIpLanes(List<LaneSetting> laneSettingList)
        {
            // A null list adds nothing and is not an error, and an empty list has the same effect.
            if (laneSettingList == null)
                return;

            foreach (var laneSetting in laneSettingList)
            {
                // Each IpLane is built with this response's WebRequest, so it shares the same
                // request context.
                var ipLane = new IpLane(WebRequest);
                LaneSettingsToLane(ipLane, laneSetting);
                ipLane.Ip.Address = laneSetting.IpAddress;
                ipLane.Ip.Port = laneSetting.IpPort;
                // Lanes are appended in the order of the settings list.
                IpLanes.Add(ipLane);
            }
        }

        /// <summary>
        /// Same steps as LaneSettingsToIpLanes, but the transport-specific part copies serial line
        /// settings instead of an IP address and port.
        /// </summary>
        internal void LaneSettingsToSerialLanes(List<LaneSetting> laneSettingList)
        {
            if (laneSettingList == null)
                return;

            foreach (var laneSetting in laneSettingList)
            {
                var serialLane = new SerialLane(WebRequest);
                LaneSettingsToLane(serialLane, laneSetting);
                serialLane.Serial.BaudRate = laneSetting.BaudRate;
                serialLane.Serial.ComPort = laneSetting.ComPort;
                serialLane.Serial.DataBits = laneSetting.DataBits;
                // Handshake and StopBits are converted from strings to enums. BaudRate, ComPort,
                // DataBits and Parity are copied as they are.
                serialLane.Serial.Handshake = laneSetting.Handshake.ParseToEnum<HandshakeTypes>();
                serialLane.Serial.Parity = laneSetting.Parity;
                serialLane.Serial.StopBits = laneSetting.StopBits.ParseToEnum<StopBitTypes>();
                SerialLanes.Add(serialLane);
            }
        }

        /// <inheritdoc />
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // The links point to the POST and GET-all endpoints for IP and serial lanes. They are
            // the same four links for every response.
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.ConfigurationLanesIpPost.Link, WebRequest),
                ApiLink.Create(ApiLink.ConfigurationLanesSerialPost.Link, WebRequest),
                ApiLink.Create(ApiLink.ConfigurationLanesGetAllIpLanes.Link, WebRequest),
                ApiLink.Create(ApiLink.ConfigurationLanesGetAllSerialLanes.Link, WebRequest)
            };
        }
    }
}
