/*
 * Identifies a query result container by query info id, prepared query text and connection string.
 * Two keys are equal only when all three match, with strings compared ordinally. The hash folds
 * the connection string's hash with the text and then with the id.
 */
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Data.Caching
{
    internal sealed class QueryCacheKey : DataContainerCacheKey
    {
        private readonly int _queryId;
        private readonly string _queryText;
        private readonly string _connectionString;

        public QueryCacheKey(IDataInfo queryInfo, string connectionString, string queryText)
        {
            _queryId = queryInfo.InfoId;
            _queryText = queryText;
            _connectionString = connectionString;
        }

        public override int GetHashCode()
        {
            return HashCodeUtility.CombinePersistableHashCode(
                HashCodeUtility.CombinePersistableHashCode(HashCodeUtility.GetPersistableHashCode(_connectionString), _queryText),
                _queryId);
        }

        public override bool Equals(DataContainerCacheKey key)
        {
            var other = key as QueryCacheKey;
            if (other == null)
                return false;
            return other._queryId == _queryId && other._queryText == _queryText && other._connectionString == _connectionString;
        }

        public override bool Equals(object obj)
        {
            var other = obj as QueryCacheKey;
            // Goes through the typed overload, so both Equals methods agree with each other and
            // with GetHashCode.
            return other != null && Equals(other);
        }
    }
}
