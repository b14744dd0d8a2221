using Newtonsoft.Json.Converters;

namespace TriPos.Shared.Common
{
    /// <summary>
    ///Defines acceptable host driver names to be used when creating transhandler instance.
    /// </summary>
    public enum HostDrivers
    {
        /// <summary>
        /// Names are used when a transhandler instance is created; Null is the default by position.
        /// </summary>
        Null,

        Express
    }
}
