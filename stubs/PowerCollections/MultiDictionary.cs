// Stand-in for Wintellect.PowerCollections (not served by any package registry): only the members
// that the parts call, written from their callers.
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    /// <summary>
    /// A dictionary that keeps several values per key, in the order they were added. The indexer
    /// gives a live collection: adding to it adds to the dictionary, even for a new key.
    /// </summary>
    public class MultiDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, List<TValue>> _values = new Dictionary<TKey, List<TValue>>();
        private readonly bool _allowDuplicateValues;

        public MultiDictionary(bool allowDuplicateValues)
        {
            _allowDuplicateValues = allowDuplicateValues;
        }

        public void Add(TKey key, TValue value)
        {
            List<TValue> list;
            if (!_values.TryGetValue(key, out list))
                _values.Add(key, list = new List<TValue>());
            if (_allowDuplicateValues || !list.Contains(value))
                list.Add(value);
        }

        public bool ContainsKey(TKey key)
        {
            List<TValue> list;
            return _values.TryGetValue(key, out list) && list.Count > 0;
        }

        public ICollection<TValue> this[TKey key]
        {
            get { return new ValuesOfKey(this, key); }
        }

        private class ValuesOfKey : ICollection<TValue>
        {
            private readonly MultiDictionary<TKey, TValue> _owner;
            private readonly TKey _key;

            public ValuesOfKey(MultiDictionary<TKey, TValue> owner, TKey key)
            {
                _owner = owner;
                _key = key;
            }

            private List<TValue> Values
            {
                get
                {
                    List<TValue> list;
                    return _owner._values.TryGetValue(_key, out list) ? list : new List<TValue>();
                }
            }

            public int Count { get { return Values.Count; } }
            public bool IsReadOnly { get { return false; } }
            public void Add(TValue item) { _owner.Add(_key, item); }
            public void Clear() { _owner._values.Remove(_key); }
            public bool Contains(TValue item) { return Values.Contains(item); }
            public void CopyTo(TValue[] array, int arrayIndex) { Values.CopyTo(array, arrayIndex); }
            public bool Remove(TValue item) { return Values.Remove(item); }
            public IEnumerator<TValue> GetEnumerator() { return Values.GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
    }
}
