/*
 * Turns objects and HTTP headers into log text. FormatLog reads public properties by reflection
 * and masks any whose name contains Token, while GetPropertiesList reads them through
 * TypeDescriptor. The Filter overloads copy any header source into an HttpHeaders subclass that
 * swaps the values of listed names for the mask, and ToContent then flattens those headers into
 * query-string-like text; the log snapshot classes call Filter and then ToContent in that order.
 */
using System;
using ServiceStack.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace TriPos.Shared.Logging
{
    public static class LoggingExtensions
    {
        /// <summary>
        /// Builds JSON-like text from each property, skipping names found in ignoreList by object
        /// equality, so names must be passed as strings. Hashtable gives no key order and values go
        /// in unescaped: A=1 and B="x" give {"A": "1","B": "x",}.
        /// </summary>
        public static string GetPropertiesList(this object o, params object[] ignoreList)
        {
            var hash = GetPropertyHash(o);
            var sb = new StringBuilder();
            foreach (string key in hash.Keys)
            {
                if (!ignoreList.Contains(key))
                {
                    // ReSharper disable once UseStringInterpolation
                    sb.AppendFormat("\"{0}\": \"{1}\",", key, hash[key]);
                }
            }
            return $"{{{sb}}}";
        }

        public static string FormatLog(this IEnumerable<object> list)
        {
            var hashtable = new Dictionary<string, string>();
            try
            {
                // Properties from all objects merge into one flat map; when two objects share a
                // property name, the first object's value wins and later ones are skipped.
                foreach (var value in list)
                {
                    foreach (var prop in value.GetType().GetProperties())
                    {
                        if (!hashtable.ContainsKey(prop.Name))
                        {
                            // Indexers are skipped because GetValue would need an index argument.
                            if (prop.GetIndexParameters().Length == 0) // isn't indexed
                            {
                                var propValue = prop.GetValue(value);
                                // Ordinal, case-sensitive test: ApiToken is masked, but apiToken
                                // or TOKEN is not.
                                if (!prop.Name.Contains("Token"))
                                {
                                    hashtable.Add(prop.Name, propValue?.ToString() ?? "null");
                                }
                                else
                                {
                                    hashtable.Add(prop.Name, Mask);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a null item or a throwing getter, is logged and the map
                // built so far is still serialized.
                Log.Error(ex);
            }
            return JsonConvert.SerializeObject(hashtable);
        }

        private const string Mask = "••••••";

        private static Hashtable GetPropertyHash(object properties)
        {
            if (properties == null)
                return null;

            var hashtable = new Hashtable();
            foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(properties))
            {
                hashtable.Add(propertyDescriptor.Name, propertyDescriptor.GetValue(properties));
            }
            return hashtable;
        }

        /// <summary>
        /// Copies headers into a new collection, replacing the values of any name in filter with a
        /// single mask entry; a null filter copies everything unchanged.
        /// </summary>
        internal class HttpHeadersImp : HttpHeaders
        {
            internal HttpHeadersImp(IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers, string[] filter = null)
            {
                var list = filter ?? new string[0];
                foreach (var kvp in headers)
                {
                    // Name comparison is case-insensitive, as header names are, so the token header
                    // is masked whatever its casing.
                    Add(kvp.Key, list.Contains(kvp.Key, StringComparer.OrdinalIgnoreCase)
                        ? new[] { Mask }
                        : kvp.Value);
                }
            }
        }

        private static readonly string[] HeaderNameFilters =
            {
                "tp-express-account-token"
            };

        public static HttpHeaders Filter(this HttpHeaders headers)
        {
            return new HttpHeadersImp(headers, HeaderNameFilters);
        }

        public static HttpHeaders Filter(this IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers)
        {
            return new HttpHeadersImp(headers, HeaderNameFilters);
        }

        public static HttpHeaders Filter(this ServiceStack.Web.INameValueCollection headers)
        {
            // Expands each key through GetValues so multi-valued keys keep all their entries.
            return new HttpHeadersImp(headers.AllKeys.Select(key => new KeyValuePair<string, IEnumerable<string>>(key, headers.GetValues(key))), HeaderNameFilters);
        }

        /// <summary>
        /// Example: A with values x and y, and B with z, become A=x,y&amp;B=z; no headers give an
        /// empty string.
        /// </summary>
        public static string ToContent(this HttpHeaders headers)
        {
            var sb = new StringBuilder();
            foreach (var header in headers)
            {
                sb.Append(header.Key);
                sb.Append("=");
                sb.Append(String.Join(",", headers.GetValues(header.Key)));
                sb.Append("&");
            }
            return sb.ToString().TrimEnd('&');
        }
    }
}
