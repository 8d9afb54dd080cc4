/*
 * Holds one process-wide least-recently-used cache of DataSet results, keyed by string, and gives
 * each entry an absolute expiry. A dictionary maps each key to its node in a linked list. The head
 * of the list is the entry most recently stored or read, and the tail is evicted first. All public
 * members take one static lock. Storing a new key evicts the tail when the cache is full, and
 * stores and reads sweep out expired entries at most once per cleanup interval.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using IxbeLix.Repository.Configuration;

namespace IxbeLix.Repository.Data
{
    /// <summary>
    /// Keeps a session level dictionary of queries to improve performance.
    /// </summary>
    [Obfuscation(ApplyToMembers=true)]
    [System.Serializable]
    internal sealed class DataCache
    {
        /// <summary>
        /// Recency order: stored and read entries go to the head, so Last is the least recently
        /// used entry and the one that eviction removes.
        /// </summary>
        private readonly LinkedList<DataCacheValue> _lastAccessedList;
        /// <summary>
        /// Maps each key to its list node so a lookup needs no scan. Both collections must hold the
        /// same entries, so each change updates both under _lock.
        /// </summary>
        private readonly Dictionary<string, LinkedListNode<DataCacheValue>> _cachedValues;

        static DataCache()
        {
            Instance = new DataCache();
        }

        private DataCache()
        {
            _lastAccessedList = new LinkedList<DataCacheValue>();
            _cachedValues = new Dictionary<string, LinkedListNode<DataCacheValue>>(MaxCacheDepth);
            _nextExpirationCleanup = DateTime.Now.ToUniversalTime().Add(_expirationCleanupInterval);
        }

        /// <summary>
        /// One cached DataSet with its UTC expiry and a size estimate. The estimate is computed
        /// once, at construction, and later changes to the DataSet do not update it.
        /// </summary>
        internal class DataCacheValue
        {
            public readonly string HashKey;
            public readonly DataSet CachedDataSet;
            public readonly DateTime ExpirationUtc;
            public DateTime LastAccessTime;
            public int SizeBytes;
            public int SizeRows;

            public DataCacheValue(string hashKey, DataSet value, DateTime expiration)
            {
                HashKey = hashKey;
                CachedDataSet = value;
                // Kept in UTC so it can be compared with DateTime.Now.ToUniversalTime(). A Local
                // or Unspecified value is converted as local time.
                ExpirationUtc = expiration.Kind == DateTimeKind.Utc ? expiration : expiration.ToUniversalTime();
                LastAccessTime = DateTime.Now;
                
                // Counts each row once and adds a per-cell estimate for every column. For example,
                // one table with 3 rows and an Int32 and an Int64 column gives SizeRows 3 and
                // SizeBytes 3*(4+8) = 36.
                foreach(DataTable oDataTable in value.Tables)
                {
                    foreach(DataRow oRow in oDataTable.Rows)
                    {
                        SizeRows++;
                        foreach(DataColumn oColumn in oDataTable.Columns)
                            SizeBytes += GetSizeBytes(oRow, oColumn);
                    }
                }
            }

            /// <summary>
            /// The size comes from the column's declared type alone, except for strings. Types
            /// without a case, including Object, count as 0.
            /// </summary>
            private static int GetSizeBytes(DataRow row, DataColumn col)
            {
                if(col == null)
                    return 0;

                switch(Type.GetTypeCode(col.DataType))
                {
                    case TypeCode.Boolean: 
                        return 1;
                    case TypeCode.Byte:
                        return 1;
                    case TypeCode.Char:
                        return 2;
                    case TypeCode.DateTime:
                        return 2;
                    case TypeCode.DBNull:
                        return 0;
                    case TypeCode.Decimal: 
                        return 16;
                    case TypeCode.Double: 
                        return 8;
                    case TypeCode.Empty: 
                        return 0;
                    case TypeCode.Int16: 
                        return 2;
                    case TypeCode.Int32: 
                        return 4;
                    case TypeCode.Int64: 
                        return 8;
                    case TypeCode.Object: 
                        return 0;
                    case TypeCode.SByte: 
                        return 1;
                    case TypeCode.Single: 
                        return 4;
                    case TypeCode.String:
                        // A DBNull cell is not a string, so it counts as 0. The string "abc" gives
                        // 24 + 3*2 = 30.
                        string s = row[col] as string;
                        return s == null ? 0 : 24 + (s.Length * 2);
                    case TypeCode.UInt16: 
                        return 2;
                    case TypeCode.UInt32: 
                        return 4;
                    case TypeCode.UInt64: 
                        return 8;
                    default: 
                        return 0;
                }
            }
        }

        /// <summary>
        /// Walks every entry under the lock on each call. The sum is an estimate, not measured
        /// memory.
        /// </summary>
        public int TotalSizeBytes
        {
            get
            {
                int nSize = 0;
                lock(_lock)
                    foreach(KeyValuePair<string, LinkedListNode<DataCacheValue>> kvp in _cachedValues)
                        nSize += kvp.Value.Value.SizeBytes;
                return nSize;
            }
        }

        public int TotalSizeRows
        {
            get
            {
                int nTotalSizeRows = 0;
                lock (_lock)
                    foreach (KeyValuePair<string, LinkedListNode<DataCacheValue>> kvp in _cachedValues)
                        nTotalSizeRows += kvp.Value.Value.SizeRows;
                return nTotalSizeRows;
            }
        }

        public int CurrentCacheDepth
        {
            get
            {
                lock(_lock)
                    return _cachedValues.Count;
            }
        }

        private readonly static TimeSpan _expirationCleanupInterval = TimeSpan.FromSeconds(60);
        private DateTime _nextExpirationCleanup;

        /// <summary>
        /// Must run with _lock held. When the flag is false and the cache is at MaxCacheDepth, the
        /// tail entry is evicted to make room for one new key. The expiry sweep runs whatever the
        /// flag is.
        /// </summary>
        private void CheckForCleanup(bool skipCacheDepthCheck)
        {

            if(!skipCacheDepthCheck && _cachedValues.Count >= MaxCacheDepth)
            {
                _cachedValues.Remove(_lastAccessedList.Last.Value.HashKey);
                _lastAccessedList.RemoveLast();
            }

            DateTime oNow = DateTime.Now.ToUniversalTime();
            if(_nextExpirationCleanup < oNow)
            {
                // Expired nodes are gathered first because the dictionary cannot change while its
                // Values are being enumerated.
                List<LinkedListNode<DataCacheValue>> newOldList = new List<LinkedListNode<DataCacheValue>>();
                foreach(LinkedListNode<DataCacheValue> oValue in _cachedValues.Values)
                {
                    if(oValue.Value.ExpirationUtc < oNow)
                    {
                        newOldList.Add(oValue);
                    }

                }
                foreach(LinkedListNode<DataCacheValue> ll in newOldList)
                {
                    _cachedValues.Remove(ll.Value.HashKey);
                    _lastAccessedList.Remove(ll);
                }

                // The next sweep is scheduled from now, so sweeps are at least 60 seconds apart.
                // Between sweeps an expired entry stays stored, but GetCachedValue does not return
                // it.
                _nextExpirationCleanup = oNow.Add(_expirationCleanupInterval);
            }
        }

        private static int _cacheDepth = -1;

        /// <summary>
        /// Reads RepositoryConfig.DataCacheDepth on first use, which -1 marks, and returns the
        /// stored value on later calls.
        /// </summary>
        public static int MaxCacheDepth
        {
            get
            {
                if(_cacheDepth == -1)
                {
                    _cacheDepth = RepositoryConfig.DataCacheDepth;
                }
                return _cacheDepth;
            }
        }

        /// <summary>
        /// Replacing a key removes its old node first and skips eviction, since the count will not
        /// grow; a new key may evict the tail. The entry then goes to the head. For example,
        /// seconds 300 stored at 10:00 expires at 10:05, and zero or negative seconds give an entry
        /// that no later read returns.
        /// </summary>
        public void SetCachedValue(string hashKey, DataSet value, int seconds)
        {
            lock (_lock)
            {
                LinkedListNode<DataCacheValue> p;
                if (_cachedValues.TryGetValue(hashKey, out p))
                {
                    _lastAccessedList.Remove(p);
                    _cachedValues.Remove(hashKey);
                    CheckForCleanup(true);
                }
                else
                    CheckForCleanup(false);

                LinkedListNode<DataCacheValue> nn = new LinkedListNode<DataCacheValue>(new DataCacheValue(hashKey, value, DateTime.Now.AddSeconds(seconds)));
                _lastAccessedList.AddFirst(nn);
                _cachedValues[hashKey] = nn;
            }
        }

        static readonly object _lock = new object();

        /// <summary>
        /// Clears both collections together. The sweep schedule and the cached depth stay as they
        /// are.
        /// </summary>
        public void ResetDataCache()
        {
            lock (_lock)
            {
                _lastAccessedList.Clear();
                _cachedValues.Clear();
            }
        }

        /// <summary>
        /// Null means the key is missing or expired. An expired entry is not removed here; it waits
        /// for a sweep or an eviction. A hit moves the entry to the head, so it is evicted last.
        /// </summary>
        public DataSet GetCachedValue(string hashKey)
        {
            lock (_lock)
            {
                CheckForCleanup(true);

                LinkedListNode<DataCacheValue> p;
                if (_cachedValues.TryGetValue(hashKey, out p))
                {
                    if (DateTime.Now.ToUniversalTime() < p.Value.ExpirationUtc)
                    {
                        // Move to the top of the list
                        _lastAccessedList.Remove(p);
                        p.Value.LastAccessTime = DateTime.Now;
                        _lastAccessedList.AddFirst(p);
                        return p.Value.CachedDataSet;
                    }
                }

                return null;
            }
        }
        public static DataCache Instance;
    }
}
