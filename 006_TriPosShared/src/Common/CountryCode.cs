using TriPos.Shared.Common;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// ISO 3166-1 numeric country codes
    /// </summary>
    public enum CountryCode
    {
        /// <summary>
        /// Values are ISO 3166-1 numeric codes, e.g. 840 for the United States.
        /// </summary>
        Can = 124,
        Usa = 840
    }
}
