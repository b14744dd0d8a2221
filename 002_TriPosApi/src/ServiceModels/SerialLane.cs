/*
 * Extends the lane response with a serial section and serial-specific links, tagging itself
 * "serialLane".
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Extensions;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name="serialLane")]
    public class SerialLane : Lane
    {
        public SerialLane(IRequest webRequest)
            : base(webRequest)
        {
            // Created up front so SetLaneResponseProperties can populate it without a null check.
            Serial = new Serial();
            Type = "serialLane";
        }

        [DataMember(Name = "serial")]
        [Description("Serial device properties.")]
        public Serial Serial { get; set; }

        internal override void SetLaneResponseProperties(LaneSetting laneSetting)
        {
            // Validates the setting before the base copy runs.
            laneSetting.ThrowIfArgIsNull(nameof(laneSetting));
            base.SetLaneResponseProperties(laneSetting);
            // The serial section is filled from the same flat setting, so its same-named
            // properties come across directly.
            Serial.PopulateWith(laneSetting);
            // Nullable string values become nullable enums, so a missing setting stays null.
            Serial.Handshake = laneSetting.Handshake?.ParseToEnum<HandshakeTypes>();
            Serial.StopBits = laneSetting.StopBits?.ParseToEnum<StopBitTypes>();
            IdleScreenMessage = laneSetting.IdleScreenMessage;
        }

        /// <summary>
        /// Builds get, put and delete links for this lane; for example, LaneId 3 becomes "3", and
        /// the invariant culture keeps that text free of culture-specific formatting.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var apiLinks = new List<ApiLink>();
            var laneIdAsString = LaneId.ToString(CultureInfo.InvariantCulture);
            apiLinks.Add(ApiLink.Create(ApiLink.ConfigurationLanesSerialGet.Link, laneIdAsString, WebRequest));
            apiLinks.Add(ApiLink.Create(ApiLink.ConfigurationLanesSerialPut.Link, laneIdAsString, WebRequest));
            apiLinks.Add(ApiLink.Create(ApiLink.ConfigurationLanesSerialDelete.Link, laneIdAsString, WebRequest));
            return apiLinks;
        }
    }
}
