/*
 * Two-level dictionary: the first key selects an inner dictionary, created on the first Add for
 * that key, and the second key finds the value inside it.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    internal class MultiKeyDictionary<TKey1, TKey2, TValue> where TValue : class
    {
        public void Add(TKey1 key1, TKey2 key2, TValue value)
        {
            Dictionary<TKey2, TValue> secondDictionary = GetSecondDictionary(key1);
            // Adding a pair of keys that is already present throws, as Dictionary.Add does.
            secondDictionary.Add(key2, value);
        }

        public bool TryGetValue(TKey1 key1, TKey2 key2, out TValue value)
        {
            Dictionary<TKey2, TValue> secondDictionary;
            if (_primaryDictionary.TryGetValue(key1, out secondDictionary))
            {
                return secondDictionary.TryGetValue(key2, out value);
            }
            else
            {
                // A missing first key yields null and false without creating an inner dictionary;
                // the class constraint on TValue makes null assignable.
                value = null;
                return false;
            }
        }

        private Dictionary<TKey2, TValue> GetSecondDictionary(TKey1 key1)
        {
            Dictionary<TKey2, TValue> secondDictionary;
            if (_primaryDictionary.TryGetValue(key1, out secondDictionary) == false)
            {
                secondDictionary = new Dictionary<TKey2, TValue>();
                _primaryDictionary.Add(key1, secondDictionary);
            }

            return secondDictionary;
        }

        readonly Dictionary<TKey1, Dictionary<TKey2, TValue>> _primaryDictionary = new Dictionary<TKey1,Dictionary<TKey2,TValue>>();
    }

}
