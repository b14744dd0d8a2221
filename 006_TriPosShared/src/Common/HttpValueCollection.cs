using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Represents the collection of http values stored in their original order.
    /// </summary>
    public class HttpValueCollection : List<HttpValue>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpValueCollection" /> class.
        /// </summary>
        public HttpValueCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpValueCollection" /> class.
        /// </summary>
        /// <param name="query">The query.</param>
        public HttpValueCollection(string query)
        : this(query, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpValueCollection" /> class.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="urlencoded">if set to <c>true</c> [urlencoded].</param>
        public HttpValueCollection(string query, bool urlencoded)
        {
            // A null or empty query yields an empty collection rather than one blank entry.
            if (!string.IsNullOrEmpty(query))
            {
                FillFromString(query, urlencoded);
            }
        }

        /// <summary>
        /// Gets the <see cref="System.String"/> with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The item at the index.</returns>
        public string this[string key]
        {
            // Keys match case-insensitively and the first match wins. A missing key throws
            // InvalidOperationException from First instead of returning null.
            get { return this.First(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value; }
            // The setter updates only the first matching entry and never adds one, so a missing
            // key throws.
            set { this.First(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value = value; }
        }

        /// <summary>
        /// Gets all keys.
        /// </summary>
        public string[] AllKeys
        {
            get { return this.Select(item => item.Key).ToArray(); }
        }

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(string key, string value)
        {
            // Duplicate keys are kept as separate entries in insertion order. Use GetValues to
            // read them all.
            Add(new HttpValue(key, value));
        }

        /// <summary>
        /// Determines whether the <see cref="HttpValueCollection" /> contains the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        ///   <c>true</c> if contains the specified key; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsKey(string key)
        {
            return this.Any(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The values.</returns>
        public string[] GetValues(string key)
        {
            return this.Where(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).ToArray();
        }

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public void Remove(string key)
        {
            // Removes every entry with that key, ignoring case.
            RemoveAll(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Converts this into a HTTP like string of key-value-pairs.
        /// </summary>
        /// <returns>A string representation of the this instance.</returns>
        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// Converts this into a HTTP like string of key-value-pairs.
        /// </summary>
        /// <param name="urlencoded">if set to <c>true</c> the keys and values are URL encoded.</param>
        /// <returns>
        /// A string representation of the this instance.
        /// </returns>
        public virtual string ToString(bool urlencoded)
        {
            return ToString(urlencoded, null);
        }

        /// <summary>
        /// Converts this into a HTTP like string of key-value-pairs.
        /// </summary>
        /// <param name="urlencoded">if set to <c>true</c> the keys and values are URL encoded.</param>
        /// <param name="excludeKeys">An optional list of keys to exclude from the string.</param>
        /// <returns>
        /// A string representation of the this instance.
        /// </returns>
        public virtual string ToString(bool urlencoded, System.Collections.IDictionary excludeKeys)
        {
            if (Count == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            foreach (var item in this)
            {
                var name = item.Key;
                // excludeKeys is checked against the raw, unescaped key using the dictionary's own
                // comparer, so case sensitivity depends on the dictionary passed in.
                if (excludeKeys == null || !excludeKeys.Contains(name))
                {
                    var value = item.Value;
                    if (urlencoded && name != null)
                    {
                        name = Uri.EscapeDataString(name);
                    }

                    // The separator is written only before later items, so excluded leading items
                    // leave no stray '&'.
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }

                    // An entry with a null key is written as the bare value with no '=', which
                    // mirrors how keyless segments are parsed.
                    sb.Append(name != null ? name + "=" : string.Empty);
                    // An empty or null value still writes "key=", so a round trip keeps the key.
                    if (value != null && value.Length > 0)
                    {
                        if (urlencoded)
                        {
                            value = Uri.EscapeDataString(value);
                        }

                        sb.Append(value);
                    }
                }
            }

            return sb.ToString();
        }

        private void FillFromString(string query, bool urlencoded)
        {
            // i is left on the '&' (or at length) after the inner loop, and the for loop's i++
            // steps past it.
            var length = (query != null) ? query.Length : 0;
            for (int i = 0; i < length; i++)
            {
                int startIndex = i;
                int equalsIndex = -1;

                while (i < length)
                {
                    char ch = query[i];
                    if (ch == '=')
                    {
                        // Only the first '=' splits key from value. "a=b=c" gives key "a" and
                        // value "b=c".
                        if (equalsIndex < 0)
                        {
                            equalsIndex = i;
                        }
                    }
                    else if (ch == '&')
                    {
                        break;
                    }

                    i++;
                }

                string key = null;
                string value = null;
                if (equalsIndex >= 0)
                {
                    key = query.Substring(startIndex, equalsIndex - startIndex);
                    value = query.Substring(equalsIndex + 1, (i - equalsIndex) - 1);
                }
                else
                {
                    // A segment with no '=' becomes a null key holding the whole segment as its
                    // value.
                    value = query.Substring(startIndex, i - startIndex);
                }

                if (urlencoded)
                {
                    // UnescapeDataString does not turn '+' into a space.
                    Add(key == null ? null : Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
                }
                else
                {
                    Add(key, value);
                }

                // A trailing '&' would otherwise be lost because the loop ends. This adds one
                // empty keyless entry so "a=1&" round-trips.
                if (((i == (length - 1)) && (query[i] == '&')))
                {
                    Add(null, string.Empty);
                }
            }
        }
    }
}
