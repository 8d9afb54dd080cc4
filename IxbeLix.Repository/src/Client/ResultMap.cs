/*
 * Gives a read-only view over a dictionary that maps each key to a list of values, exposing the
 * lists as sequences. The dictionary is held by reference and not copied, so changes made by its
 * creator or through Items show through. Keys, Values and FilterValues enumerate lazily, in
 * dictionary order.
 */
using System;
using System.Collections.Generic;

namespace IxbeLix.Repository.Client
{
    public class ResultMap<K, V>
        where K : IEquatable<K>
    {
        internal Dictionary<K, List<V>> Items;

        internal ResultMap(Dictionary<K, List<V>> items)
        {
            Items = items;
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public IEnumerable<K> Keys
        {
            get
            {
                foreach(var key in Items.Keys)
                {
                    yield return key;
                }
            }
        }

        /// <summary>
        /// A missing key returns null instead of throwing, so callers must check before
        /// enumerating.
        /// </summary>
        public IEnumerable<V> this[K key]
        {
            get
            {
                List<V> values = null;
                Items.TryGetValue(key, out values);
                return values;
            }
        }

        /// <summary>
        /// Yields the value list of each key the predicate accepts; a null filter throws on the
        /// first key.
        /// </summary>
        public IEnumerable<IEnumerable<V>> FilterValues(Predicate<K> filter)
        {
            foreach(var key in Items.Keys)
            {
                if (filter(key))
                {
                    yield return Items[key];
                }
            }
        }

        public IEnumerable<IEnumerable<V>> Values
        {
            get
            {
                foreach(var value in Items.Values)
                {
                    yield return value;
                }
            }
        }
    }
}
