/*
 * Reflection helpers that render an object's properties as text for logging, plus HTTP header
 * helpers. The header helpers copy headers with sensitive values masked and flatten them into one
 * name=value string. Every Filter overload wraps its source in HttpHeadersImp, which replaces the
 * values of names listed in HeaderNameFilters with the mask; ToContent can then render the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using ServiceStack.Web;

namespace TriPos.Shared.Logging
{
    public static class LoggingExtensions
    {
        /// <summary>
        /// Single value written in place of all the values of a filtered header.
        /// </summary>
        const string Mask = "••••••";

        public static string GetPropertiesList(this object o, params object[] ignoreList)
        {
            // Properties come from TypeDescriptor through GetPropertyHash. A null o makes that
            // return null, and reading Keys then throws NullReferenceException. Hashtable order is
            // not defined, so the pair order can vary between objects.
            var dict = GetPropertyHash(o);

            var keys = dict.Keys;

            var b = new StringBuilder();

            foreach (var key in keys)
            {
                // ignoreList items are compared with the string keys by object equality, so only
                // string entries can match.
                if (!ignoreList.Contains(key))
                {
                    // Values are not escaped and each pair ends in a comma, e.g. Name=a, Id=1
                    // gives {"Name": "a","Id": "1",}.
                    b.AppendFormat("\"{0}\": \"{1}\",", key, dict[key]);
                }
            }

            return "{" + b + "}";
        }

        public static string FormatLog(
                    this IEnumerable<object> list)
        {
            // Merges public properties of every object into one map. The first object to supply a
            // name wins, indexers are skipped, and null values become the text null. For example,
            // {A=1} then {A=2, B=null} gives {"A":"1","B":"null"}.
            var data = new Dictionary<string, string>();

            try
            {
                foreach (var obj in list)
                {
                    foreach (PropertyInfo p in obj.GetType().GetProperties())
                    {
                        if (data.ContainsKey(p.Name)
                                || (p.GetIndexParameters().Length != 0))
                        {
                            continue;
                        }

                        object val = p.GetValue(obj);
                        data.Add(p.Name, val?.ToString() ?? "null");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failing getter or enumeration is logged, and the properties gathered so far
                // are still serialized.
                Log.Error(ex);
            }

            return JsonConvert.SerializeObject(data);
        }

        private static Hashtable GetPropertyHash(object properties)
        {
            if (properties == null)
            {
                return null;
            }

            var table = new Hashtable();

            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(properties))
            {
                table.Add(prop.Name, prop.GetValue(properties));
            }

            return table;
        }

        internal class HttpHeadersImp : HttpHeaders
        {
            internal HttpHeadersImp(
                        IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers,
                        string[] filter = null)
            {
                // A null filter becomes an empty list, which copies every header unmasked.
                var fnames = filter ?? new string[] { };

                foreach (var h in headers)
                {
                    // Names are matched case-insensitively. A match keeps the header name but
                    // replaces all its values with the single mask.
                    Add(
                        h.Key,
                        fnames.Contains(h.Key, StringComparer.OrdinalIgnoreCase) ? new string[] { Mask } : h.Value);
                }
            }
        }

        #region HttpHeaderHelpers
        /// <summary>
        /// Header names whose values every Filter overload masks.
        /// </summary>
        private static readonly string[] HeaderNameFilters = new string[] { "tp-express-account-token" };

        public static HttpHeaders Filter(this HttpHeaders headers) => new HttpHeadersImp(headers, HeaderNameFilters);

        public static HttpHeaders Filter(this IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers) => new HttpHeadersImp(headers, HeaderNameFilters);

        /// <summary>
        /// Reshapes the name/value collection into the key-to-values pairs that HttpHeadersImp
        /// takes.
        /// </summary>
        public static HttpHeaders Filter(this INameValueCollection headers) => new HttpHeadersImp(
            headers.AllKeys.Select(key => new KeyValuePair<string, IEnumerable<string>>(key, headers.GetValues(key))),
            HeaderNameFilters);

        public static string ToContent(this HttpHeaders headers)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var header in headers)
            {
                sb.Append(header.Key);
                sb.Append("=");
                sb.Append(string.Join(",", headers.GetValues(header.Key)));
                sb.Append("&");
            }

            // Produces name=value pairs joined by &, with multiple values joined by commas. For
            // example, A:[x,y] and B:[z] give A=x,y&B=z; the trailing & is trimmed off.
            return sb.ToString().TrimEnd(new char[] { '&' });
        }
        #endregion
    }
}
