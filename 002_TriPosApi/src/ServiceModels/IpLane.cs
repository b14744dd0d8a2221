/*
 * Describes a configured lane whose PIN pad is reached over IP. SetLaneResponseProperties fills it
 * from a stored LaneSetting, and GetApiLinks offers get, put and delete links for this lane's IP
 * configuration, keyed by LaneId.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Shared.Extensions;
using TriPos.SelfHostService;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "ipLane")]
    public class IpLane : Lane
    {
        public IpLane(IRequest webRequest)
            : base(webRequest)
        {
            // Created up front so SetLaneResponseProperties can write into Ip without a null
            // check.
            Ip = new Ip();

            Type = "ipLane";
        }

        [DataMember(Name = "ip")]
        [Description("IP device properties.")]
        public Ip Ip { get; set; }

        internal override void SetLaneResponseProperties(Pipeline.Settings.Models.LaneSetting laneSetting)
        {
            laneSetting.ThrowIfArgIsNull();
            base.SetLaneResponseProperties(laneSetting);
            // PopulateWith copies same-named properties onto Ip; Address and Port are then set
            // explicitly because the setting names them IpAddress and IpPort.
            Ip.PopulateWith(laneSetting);
            Ip.Address = laneSetting.IpAddress;
            Ip.Port = laneSetting.IpPort;
            IdleScreenMessage = laneSetting.IdleScreenMessage;
        }

        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var links = new List<ApiLink>();
            // Invariant culture keeps the lane number in each link free of locale-specific
            // formatting.
            var lane = LaneId.ToString(CultureInfo.InvariantCulture);
            links.Add(ApiLink.Create(ApiLink.ConfigurationLanesIpGet.Link, lane, WebRequest));
            links.Add(ApiLink.Create(ApiLink.ConfigurationLanesIpPut.Link, lane, WebRequest));
            links.Add(ApiLink.Create(ApiLink.ConfigurationLanesIpDelete.Link, lane, WebRequest));

            return links;
        }
    }
}
