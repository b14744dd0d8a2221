using System;

namespace TriPos.Shared.Web
{
    /// <summary>
    /// One key/value pair of a link's query string.
    /// </summary>
    public class QueryParam
    {
        public QueryParam(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }

        /// <summary>
        /// The pair as it appears in a link: key=value, both escaped for a URL.
        /// </summary>
        public string ToHrefString()
        {
            return string.Format("{0}={1}", Uri.EscapeDataString(Key ?? string.Empty), Uri.EscapeDataString(Value ?? string.Empty));
        }
    }
}
