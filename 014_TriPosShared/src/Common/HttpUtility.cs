using System;
using System.Collections.Specialized;

namespace TriPos.Shared.Common
{
    public class HttpUtility
    {
        /// <summary>
        /// Parses a query string into a NameValueCollection using
        /// UTF8 encoding.
        /// </summary>
        /// <param name="query"></param>
        /// <returns>NameValueCollection of query string values</returns>
        /// <remarks>
        /// This method is provided to replace the static System.Web.HttpUtility.ParseQueryString(url) method
        /// </remarks>
        public static HttpValueCollection ParseQueryString(string query)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            // Only one leading '?' is removed; an empty query yields an empty collection.
            if (query.Length > 0 && query[0] == '?')
                query = query.Substring(1);
            // Values are URL-decoded, and key lookups ignore case.
            return new HttpValueCollection(query, true);
        }
    }
}
