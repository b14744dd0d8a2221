using Newtonsoft.Json.Converters;
using JsonConverter = Newtonsoft.Json.JsonConverterAttribute;
using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;
using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;


namespace TriPos.Shared.Common
{
    /// <summary>
    /// DCC Request Status to buyer.
    /// </summary>
    public enum DCCRequestStatus
    {
        /// <summary>
        /// Buyer decided not to use offered DCC
        /// </summary>
        OptOut,
        /// <summary>
        /// Buyer decided to use offered DCC
        /// </summary>
        OptIn,
        /// <summary>
        /// DCC has been suspended
        /// </summary>
        Suspended,

        AutoDetect,
        Cancelled,
        DccApproved,
        Disabled,
        DoNotRequestDCC,
        Host,
        NotRequested,
        NotSet,
        Offered,
        RequestApproved,
        RequestApprovedForeign,
        RequestFailed,
        UseTransaction,
    }
}
