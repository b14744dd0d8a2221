/*
 * Collects query key/value pairs in insertion order and writes them as one "&"-joined string for a
 * link.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TriPos.Shared.Web
{
    public class QueryParamBag
    {
        public IList<QueryParam> Parameters { get; private set; }

        public QueryParamBag()
        {
            Parameters = new List<QueryParam>();
        }

        public static QueryParamBag CreateAndAppend(string key, string value)
        {
            // The initializer adds to the list the constructor already made; it does not replace
            // it, which is why the private setter is enough.
            var queryParams = new QueryParamBag
            {
                Parameters = { new QueryParam(key, value) }
            };

            return queryParams;
        }

        public QueryParamBag Append(string key, string value)
        {
            Parameters.Add(new QueryParam(key, value));
            // Returning the same instance lets calls be chained, e.g.
            // CreateAndAppend("a","1").Append("b","2").
            return this;
        }

        public string ToStringForHref()
        {
            var sb = new StringBuilder();

            return AppendToStringForHref(sb).ToString();
        }

        /// <summary>
        /// No leading "?" is written, and an empty bag appends nothing. Two parameters give
        /// "first&amp;second", each part formatted by ToHrefString.
        /// </summary>
        public StringBuilder AppendToStringForHref(StringBuilder sb)
        {
            var separator = string.Empty;
            foreach (var queryParam in Parameters)
            {
                sb.Append(string.Format("{0}{1}", separator, queryParam.ToHrefString()));
                separator = "&";
            }
            
            return sb;
        }
    }
}
