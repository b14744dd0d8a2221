/*
 * Holds per-lane store limits and contactless and quick-chip switches, serialized to XML and to
 * JSON, with null values left out of the JSON.
 */
using System;
using System.Xml.Serialization;

namespace TriPos.Shared.Configuration
{
    public class LaneStoreConfig
    {
        [XmlElement("transactionAmountLimit")]
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal TransactionAmountLimit { get; set; } = (decimal)10.00;

        /// <summary>
        /// With IsNullable, XmlSerializer writes a null flag as an xsi:nil element instead of
        /// dropping it.
        /// </summary>
        [XmlElement("contactlessMsdEnabled", IsNullable = true)]
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? ContactlessMsdEnabled { get; set; }

        [XmlElement("contactlessEmvEnabled", IsNullable = true)]
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? ContactlessEmvEnabled { get; set; }
 
        [XmlElement("quickChipEnabled", IsNullable = true)]
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? QuickChipEnabled { get; set; }

        [XmlElement("quickChipDataLifetime", IsNullable = true)]
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public uint? QuickChipDataLifetime { get; set; }

        /// <summary>
        /// A plain constructor leaves the nullable flags null, while this factory fills them: MSD
        /// on, EMV and quick chip off. As a getter, it builds a new delegate on each read, and each
        /// call returns a new instance, so callers never share one.
        /// </summary>
        public static Func<LaneStoreConfig> CreateDefault =>
            () => new LaneStoreConfig
            {
                TransactionAmountLimit = (decimal)10.00,
                ContactlessMsdEnabled = true,
                ContactlessEmvEnabled = false,
                QuickChipEnabled = false,
                QuickChipDataLifetime = null
            };
    }
}
