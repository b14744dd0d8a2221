using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;
using JsonRequired = Newtonsoft.Json.Required;
using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Holds a token identifier and a provider code; the provider is an integer with no range check
    /// here.
    /// </summary>
    public class Token
    {
        /// <summary>
        /// This is the transaction ID string returned from an authorize or tokenize API call.
        /// @name tokenId
        /// @type string
        /// </summary>
        public string TokenID { get; set; }

        public int TokenProvider { get; set; }
    }
}
