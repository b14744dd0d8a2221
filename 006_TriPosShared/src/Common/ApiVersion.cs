namespace TriPos.Shared.Common
{
    /// <summary>
    /// API version pass in header or service request
    /// </summary>
    public enum ApiVersion
    {
        /// <summary>
        /// Zero stands for an absent or unrecognised version, which is also the default of an unset
        /// field.
        /// </summary>
        Unknown = 0,
        V1 = 1,
    }
}
