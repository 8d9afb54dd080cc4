/*
 * Two-level store of named values under string keys; the indexer returns the inner dictionary for
 * a key so callers can write into it directly.
 */
using System.Collections.Generic;
namespace IxbeLix.Runtime.Engine.State
{
    internal sealed class ContextPropertyManager
    {
        private readonly Dictionary<string, Dictionary<string, object>> _map = new Dictionary<string, Dictionary<string, object>>();

        public void Clear()
        {
            _map.Clear();
        }
        
        public Dictionary<string, object> this[string key]
        {
            get
            {
                // Reading an unknown key creates and stores an empty inner dictionary, and Clear
                // drops all of them.
                if (!_map.TryGetValue(key, out Dictionary<string, object> map))
                {
                    map = new Dictionary<string, object>();
                    _map.Add(key, map);
                }
                return map;
            }
        }
    }
}
