// Stand-in for Wintellect.PowerCollections (not served by any package registry): only the members
// that the parts call, written from their callers.
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    /// <summary>A collection of distinct items.</summary>
    public class Set<T> : IEnumerable<T>
    {
        private readonly HashSet<T> _items = new HashSet<T>();

        public int Count { get { return _items.Count; } }

        public bool Add(T item) { return _items.Add(item); }

        public bool Contains(T item) { return _items.Contains(item); }

        public IEnumerator<T> GetEnumerator() { return _items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
