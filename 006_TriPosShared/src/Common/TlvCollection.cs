/*
 * Keeps EMV tag and byte-array pairs in a list, so the same tag may appear more than once and
 * insertion order is kept. Tag lookups scan the list from the front and act on the first match,
 * except GetCount, GetValues and Remove by tag, which cover every match. Entries can also be read,
 * replaced or removed by position through the int indexer and RemoveAt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace TriPos.Shared.Common
{
    public class TlvCollection : ICollection<KeyValuePair<EmvTag, byte[]>>
    {
        private readonly List<KeyValuePair<EmvTag, byte[]>> tlvList;

        public TlvCollection()
        {
            tlvList = new List<KeyValuePair<EmvTag, byte[]>>();
        }

        public TlvCollection(TlvCollection tlvCollection) : this()
        {
            // Copies the pairs, but each byte array is shared with the source, so changing an
            // array's contents shows in both collections.
            AddRange(tlvCollection);
        }

        /// <inheritdoc />
        public int Count => tlvList.Count;

        /// <inheritdoc />
        public bool IsReadOnly => false;

        /// <inheritdoc />
        public ICollection<EmvTag> Keys => tlvList.Select(tlvItem => tlvItem.Key).ToList();

        /// <inheritdoc />
        public ICollection<byte[]> Values => tlvList.Select(tlvItem => tlvItem.Value).ToList();

        /// <inheritdoc />
        public byte[] this[EmvTag key]
        {
            get
            {
                // Returns the first value for the tag and throws KeyNotFoundException when none
                // exists; TryGetValue avoids the exception.
                if (TryGetValue(key, out byte[] ret))
                {
                    return ret;
                }

                throw new KeyNotFoundException();
            }

            set
            {
                // Replaces only the first entry with this tag and does nothing when the tag is
                // absent; it never adds, so new tags need Add.
                for (int i = 0; i < tlvList.Count; i++)
                {
                    if (tlvList[i].Key == key)
                    {
                        // A new pair is built because KeyValuePair cannot be changed in place.
                        var temp = new KeyValuePair<EmvTag, byte[]>(key, value);

                        tlvList[i] = temp;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Get item at the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public KeyValuePair<EmvTag, byte[]> this[int index]
        {
            get => tlvList[index];
            set => tlvList[index] = value;

        }

        /// <inheritdoc />
        public void Add(KeyValuePair<EmvTag, byte[]> item)
        {
            // There is no duplicate check, so adding a tag already present leaves two entries.
            tlvList.Add(item);
        }

        /// <summary>
        /// Add tag, value & length to the collection
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(EmvTag key, byte[] value)
        {
            var tlvItem = new KeyValuePair<EmvTag, byte[]>(key, value);
            tlvList.Add(tlvItem);
        }

        /// <inheritdoc />
        public void AddRange(TlvCollection tlvCollection)
        {
            // Appends after existing entries without merging, so tags present in both collections
            // end up duplicated; a null argument throws ArgumentNullException from List.AddRange.
            tlvList.AddRange(tlvCollection);
        }

        /// <inheritdoc />
        public void Clear()
        {
            tlvList.Clear();
        }

        /// <inheritdoc />
        public bool Contains(KeyValuePair<EmvTag, byte[]> item)
        {
            // KeyValuePair equality compares the byte array by reference, so this and Remove(item)
            // only match the same array instance, not equal contents.
            return tlvList.Contains(item);
        }

        /// <inheritdoc />
        public bool ContainsKey(EmvTag key)
        {
            return tlvList.Any(tlvItem => tlvItem.Key == key);
        }

        /// <inheritdoc />
        public void CopyTo(KeyValuePair<EmvTag, byte[]>[] array, int arrayIndex)
        {
            tlvList.CopyTo(array, arrayIndex);
        }

        /// <inheritdoc />
        public IEnumerator<KeyValuePair<EmvTag, byte[]>> GetEnumerator()
        {
            return tlvList.GetEnumerator();
        }

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns the number of items in this TLV collection for a specific key (tag).
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetCount(EmvTag key)
        {
            return tlvList.Count(tlvItem => tlvItem.Key == key);
        }

        /// <summary>
        /// Returns the values for the key given.
        /// </summary>
        /// <param name="key">Tag to search for</param>
        /// <returns>List of values for give tag.</returns>
        public List<byte[]> GetValues(EmvTag key)
        {
            return tlvList.Where(tlvItem => tlvItem.Key == key).Select(tlvItem => tlvItem.Value).ToList();
        }

        /// <inheritdoc />
        public bool Remove(KeyValuePair<EmvTag, byte[]> item)
        {
            return tlvList.Remove(item);
        }

        /// <inheritdoc />
        public bool Remove(EmvTag key)
        {
            var removed = false;

            // Walks backwards so RemoveAt does not shift entries still to be visited: with tags A,
            // B, A it removes index 2, then index 0.
            for (int i = tlvList.Count - 1; i >= 0; i--)
            {
                if (tlvList[i].Key == key)
                {
                    tlvList.RemoveAt(i);
                    removed = true;
                }
            }

            return removed;
        }

        /// <summary>
        /// Remove a TLV item at the specified index
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            tlvList.RemoveAt(index);
        }

        /// <inheritdoc />
        public bool TryGetValue(EmvTag key, out byte[] value)
        {
            foreach (var tlvItem in tlvList)
            {
                if (tlvItem.Key == key)
                {
                    value = tlvItem.Value;
                    return true;
                }
            }

            // An absent tag yields null along with false.
            value = null;
            return false;
        }
    }
}
