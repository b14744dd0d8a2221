using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// EMV Fallback options
    /// </summary>
    public enum EmvFallbackDto
    {
        /// <summary>
        /// Never allow EMV fallback.
        /// </summary>
        NeverAllow,

        /// <summary>
        /// Allow EMV fallback after chip transaction failed with a chip error.
        /// </summary>
        AllowAfterChipError
    }
}
