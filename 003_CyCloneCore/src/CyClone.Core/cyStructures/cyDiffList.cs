using System;
using System.Collections;
using System.Collections.Generic;

namespace CyClone.Core
{
    /// <summary>
    /// Result of comparing a structure with a destination: how each differing entry differs, the changed blocks of
    /// files, and the destination entries that the structure does not have.
    /// </summary>
    [Serializable]
    public class cyDiffList<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> differences = new Dictionary<TKey, TValue>();
        private readonly Dictionary<TKey, long> lengthDifferences = new Dictionary<TKey, long>();
        private readonly Dictionary<int, SortedList<long, byte[]>> hashDiffList = new Dictionary<int, SortedList<long, byte[]>>();
        private readonly List<IcyFileSystemInfo> extras = new List<IcyFileSystemInfo>();

        /// <summary>
        /// Gets the differing blocks of each file, by file id and block offset.
        /// </summary>
        public Dictionary<int, SortedList<long, byte[]>> HashDiffList
        {
            get { return hashDiffList; }
        }

        /// <summary>
        /// Gets the destination entries that the structure does not have.
        /// </summary>
        public List<IcyFileSystemInfo> Extras
        {
            get { return extras; }
        }

        public TValue this[TKey key]
        {
            get { return differences[key]; }
        }

        public void Add(TKey key, TValue value)
        {
            differences.Add(key, value);
        }

        /// <summary>
        /// Records by how much the destination length of an entry differs from the source length.
        /// </summary>
        public void SetLengthDifference(TKey key, long difference)
        {
            lengthDifferences[key] = difference;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return differences.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
