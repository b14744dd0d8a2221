/*
 * Keeps query-string pairs as an ordered list that allows duplicate and null keys, parses a raw
 * query into it and writes it back out. Lookups match keys case-insensitively. When urlencoded is
 * true, parsing and writing both use Uri escaping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TriPos.Shared.Common
{
    public class HttpValueCollection : List<HttpValue>
    {
        // Constructors
        public HttpValueCollection() {}

        public HttpValueCollection(string query) : this(query, true) {}

        /// <summary>
        /// Creates a Url encoded name value collection using encoding
        /// </summary>
        /// <param name="query"></param>
        /// <param name="urlencoded"></param>
        public HttpValueCollection(string query, bool urlencoded)
        {
            // A null or empty query leaves the list empty.
            if (!String.IsNullOrEmpty(query))
                FillFromString(query, urlencoded);
        }

        // Accessor Properties & Methods
        public string this[string key]
        {
            get
            {
                // Returns the first match among duplicate keys. A missing key makes First throw
                // InvalidOperationException instead of returning null.
                return this.First(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
            }
            set
            {
                // Changes only the first matching entry and never adds one, so setting an absent
                // key also throws.
                this.First(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value = value;
            }
        }

        public string[] AllKeys
        {
            // Keys come out in insertion order, with duplicates repeated and null keys included.
            get { return this.Select(item => item.Key).ToArray(); }
        }

        //Helper method to add a new HttpKeyValue item
        public void Add(string key, string value)
        {
            this.Add(new HttpValue(key, value));
        }

        /// <summary>
        /// Checks to see whether a specific key exists in the collecion
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(string key)
        {
            return this.Any(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns an item from the HttpValueCollection by its key.
        /// The key comparison is case insensitive.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string[] GetValues(string key)
        {
            // Collects every value for the key in list order; an absent key gives an empty array.
            return
                this.Where(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Select(
                    x => x.Value).ToArray();
        }

        /// <summary>
        /// Removes a key from the collection
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public void Remove(string key)
        {
            // Removes every entry with the key, not just the first.
            RemoveAll(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Converts the dictionary to the value using UTF8 encoding.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ToString(true);
        }

        public virtual string ToString(bool urlencoded)
        {
            return ToString(urlencoded, null);
        }

        public virtual string ToString(bool urlencoded, System.Collections.IDictionary excludeKeys)
        {
            if (this.Count == 0)
                return String.Empty;

            StringBuilder sb = new StringBuilder();

            foreach (HttpValue baseItems in this)
            {
                string key = baseItems.Key;

                // Exclusion is checked against the raw key, before it is escaped.
                if (excludeKeys == null || !excludeKeys.Contains(key))
                {
                    string value = baseItems.Value;

                    if (urlencoded && key != null)
                        key = Uri.EscapeDataString(key);

                    if (sb.Length > 0)
                        sb.Append('&');

                    // A null key writes only its value with no '=', and an empty value writes just
                    // "key=". For example, ("a","1"), (null,"b") and ("c","") become "a=1&b&c=".
                    sb.Append(key != null ? key + "=" : string.Empty);

                    if (value != null && value.Length > 0)
                    {
                        if (urlencoded)
                            value = Uri.EscapeDataString(value);

                        sb.Append(value);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Decoding uses Uri.UnescapeDataString, which turns %XX sequences back into characters but
        /// leaves '+' as a plus sign.
        /// </summary>
        private void FillFromString(string query, bool urlencoded)
        {
            int num = query != null ? query.Length : 0;
            // Each pass reads one '&'-delimited segment; the loop's i++ steps past the '&' where
            // the inner scan stopped.
            for (int i = 0; i < num; i++)
            {
                int startPos = i;
                int equalPos = -1;
                while (i < num)
                {
                    char c = query[i];
                    if (c == '=')
                    {
                        // Only the first '=' splits the pair; later ones stay in the value.
                        if (equalPos < 0)
                            equalPos = i;
                    }
                    else if (c == '&')
                    {
                        break;
                    }
                    i++;
                }

                // extract the key and value string pieces
                string key = null;
                string value = null;

                if (equalPos >= 0)
                {
                    key = query.Substring(startPos, equalPos - startPos);
                    // Example: "a=b=c" gives key "a" and value "b=c", and "a=" gives value "".
                    value = query.Substring(equalPos + 1, (i - equalPos) - 1);
                }
                else
                {
                    // A segment without '=' becomes a null key whose value is the whole segment,
                    // so "flag" is stored as (null, "flag").
                    value = query.Substring(startPos, i - startPos);
                }

                // Now add the parsed values

                if (urlencoded)
                    this.Add(key != null ? Uri.UnescapeDataString(key) : null, Uri.UnescapeDataString(value));
                else
                    this.Add(key, value);

                // A trailing '&' ends the loop before another segment is read, so it is recorded
                // here: "a=1&" yields ("a","1") and then (null, "").
                if (i == num - 1 && query[i] == '&')
                    this.Add(null, string.Empty);
            }
        }
    }
}
