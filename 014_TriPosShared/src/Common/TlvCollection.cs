/*
 * Stores EMV tag and byte-array pairs in insertion order in a plain list, so a tag may appear more
 * than once. Lookups by tag (the indexer, TryGetValue and ContainsKey) scan the list and use the
 * first match. GetCount, GetValues and Remove(EmvTag) act on every match. Keys and Values return
 * new lists built at call time, and entries share their byte arrays with whoever supplied them.
 */
namespace TriPos.Shared.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TlvCollection : ICollection<KeyValuePair<EmvTag, byte[]>>
    {
        private readonly List<KeyValuePair<EmvTag, byte[]>> tlvList;

        public TlvCollection()
        {
            this.tlvList = new List<KeyValuePair<EmvTag, byte[]>>();
        }

        /// <summary>
        /// Copies the pairs but not the byte arrays, so both collections point at the same value
        /// buffers. A null argument makes List.AddRange throw ArgumentNullException.
        /// </summary>
        public TlvCollection(TlvCollection tlvCollection)
            : this()
        {
            this.AddRange(tlvCollection);
        }

        #region Properties

        public int Count
        {
            get { return this.tlvList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public ICollection<EmvTag> Keys
        {
            get { return this.tlvList.Select(tlvItem => tlvItem.Key).ToList(); }
        }

        public ICollection<byte[]> Values
        {
            get { return this.tlvList.Select(tlvItem => tlvItem.Value).ToList(); }
        }

        #endregion

        #region Indexers
        /// <summary>
        /// Getting an absent tag throws KeyNotFoundException. Setting a tag replaces only its first
        /// entry and does nothing when the tag is absent, so new tags need Add.
        /// </summary>
        public byte[] this[EmvTag key]
        {
            get
            {
                byte[] value;
                if (this.TryGetValue(key, out value))
                {
                    return value;
                }

                throw new KeyNotFoundException();
            }

            set
            {
                for (int i = 0; i < this.tlvList.Count; i++)
                {
                    if (this.tlvList[i].Key == key)
                    {
                        var tlv = new KeyValuePair<EmvTag, byte[]>(key, value);
                        this.tlvList[i] = tlv;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Gives positional access straight into the list. An index outside 0 to Count - 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public KeyValuePair<EmvTag, byte[]> this[int index]
        {
            get
            {
                return this.tlvList[index];
            }

            set
            {
                this.tlvList[index] = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Appends without checking for an existing tag, so adding a tag already present creates a
        /// duplicate.
        /// </summary>
        public void Add(KeyValuePair<EmvTag, byte[]> item)
        {
            this.tlvList.Add(item);
        }

        public void Add(EmvTag key, byte[] value)
        {
            var tlv = new KeyValuePair<EmvTag, byte[]>(key, value);
            this.tlvList.Add(tlv);
        }

        public void AddRange(TlvCollection tlvCollection)
        {
            this.tlvList.AddRange(tlvCollection);
        }

        public void Clear()
        {
            this.tlvList.Clear();
        }

        /// <summary>
        /// KeyValuePair equality compares the byte arrays by reference. A pair holding an equal but
        /// separate array is therefore not found, and the same holds for Remove(item).
        /// </summary>
        public bool Contains(KeyValuePair<EmvTag, byte[]> item)
        {
            return this.tlvList.Contains(item);
        }

        public bool ContainsKey(EmvTag key)
        {
            return this.tlvList.Any(tlvItem => tlvItem.Key == key);
        }

        public void CopyTo(KeyValuePair<EmvTag, byte[]>[] array, int arrayIndex)
        {
            this.tlvList.CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<EmvTag, byte[]>> GetEnumerator()
        {
            return this.tlvList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int GetCount(EmvTag key)
        {
            return this.tlvList.Count(tlvItem => tlvItem.Key == key);
        }

        public List<byte[]> GetValues(EmvTag key)
        {
            return (from tlvItem in this.tlvList
                    where tlvItem.Key == key
                    select tlvItem.Value).ToList();
        }

        public bool Remove(KeyValuePair<EmvTag, byte[]> item)
        {
            return this.tlvList.Remove(item);
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries not yet visited. Removes every
        /// entry for the tag and reports whether any were removed.
        /// </summary>
        public bool Remove(EmvTag key)
        {
            bool removed = false;

            for (int i = this.tlvList.Count - 1; i >= 0; i--)
            {
                if (this.tlvList[i].Key == key)
                {
                    this.tlvList.RemoveAt(i);
                    removed = true;
                }
            }

            return removed;
        }

        public void RemoveAt(int index)
        {
            this.tlvList.RemoveAt(index);
        }

        /// <summary>
        /// Returns the first match. On a miss, value is null and the result is false.
        /// </summary>
        public bool TryGetValue(EmvTag key, out byte[] value)
        {
            foreach (var tlvItem in this.tlvList)
            {
                if (tlvItem.Key == key)
                {
                    value = tlvItem.Value;
                    return true;
                }
            }

            value = null;
            
            return false;
        }

        #endregion
    }
}
