using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// AVS Entry Required
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AvsEntryRequiredType
    {
        /// <summary>
        /// AVS Entry is never required.
        /// </summary>
        [EnumMember(Value = "Never")]
        Never = 0,

        /// <summary>
        /// AVS Entry is only required for keyed transactions.
        /// </summary>
        [EnumMember(Value = "Keyed")]
        Keyed = 1,

        /// <summary>
        /// AVS Entry is always required.
        /// </summary>
        [EnumMember(Value = "Always")]
        Always = 2,

        AlwaysKeyed,
        IfKeyedEntry,
        Manual,
    }
}
