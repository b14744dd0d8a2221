/*
 * Collects query parameters in insertion order and renders them as a single href query fragment
 * joined with "&", with Append returning the bag so calls can chain.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TriPos.Shared.Web
{
    /// <summary>
    /// A collect of Query Parameters 
    /// </summary>
    public class QueryParamBag
    {
        public IList<QueryParam> Parameters { get; private set; }

        public QueryParamBag()
        {
            Parameters = new List<QueryParam>();
        }

        /// <summary>
        /// The collection initializer adds to the list the constructor has already created.
        /// </summary>
        public static QueryParamBag CreateAndAppend(string key, string value)
        {
            return new QueryParamBag
            {
                Parameters = { new QueryParam(key, value) }
            };
        }

        public QueryParamBag Append(string key, string value)
        {
            Parameters.Add(new QueryParam(key, value));
            return this;
        }

        public string ToStringForHref()
        {
            StringBuilder sb = new StringBuilder();
            AppendToStringForHref(sb);
            return sb.ToString();
        }

        /// <summary>
        /// No leading "?" is written, and an empty bag appends nothing. The first parameter gets no
        /// separator, and every later one is preceded by "&amp;".
        /// </summary>
        public StringBuilder AppendToStringForHref(StringBuilder sb)
        {
            string prepend = string.Empty;
            foreach (QueryParam queryParam in Parameters)
            {
                // The text for each parameter, including any escaping, comes from
                // QueryParam.ToHrefString.
                sb.Append(String.Format("{0}{1}", prepend,
                    queryParam.ToHrefString()));
                prepend = "&";
            }
            return sb;
        }
    }
}
