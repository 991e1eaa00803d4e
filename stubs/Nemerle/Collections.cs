// Stand-in for part of the Nemerle runtime library (Nemerle.Collections): an immutable map,
// enumerated as key/value tuples in key order, with only the members the project calls.
using System.Collections;
using System.Collections.Generic;
using Nemerle.Builtins;
using Nemerle.Core;

namespace Nemerle.Collections
{
    public sealed class Map<K, V> : IEnumerable<Tuple<K, V>>
    {
        private readonly SortedDictionary<K, V> items;

        public Map()
        {
            items = new SortedDictionary<K, V>();
        }

        private Map(SortedDictionary<K, V> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Map<K, V> Add(K key, V value)
        {
            var copy = new SortedDictionary<K, V>(items);
            copy.Add(key, value);
            return new Map<K, V>(copy);
        }

        public Map<K, V> Remove(K key)
        {
            var copy = new SortedDictionary<K, V>(items);
            copy.Remove(key);
            return new Map<K, V>(copy);
        }

        public option<V> Find(K key)
        {
            V value;
            bool found = items.TryGetValue(key, out value);
            return new option<V>(found, value);
        }

        public IEnumerator<Tuple<K, V>> GetEnumerator()
        {
            foreach (var pair in items)
                yield return new Tuple<K, V>(pair.Key, pair.Value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
