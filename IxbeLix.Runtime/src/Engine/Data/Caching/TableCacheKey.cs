/*
 * Identifies a table container by table id, data version id and connection string; keys are equal
 * only when all three match. A new data version of the same table therefore gets its own entry.
 * The hash folds the connection string's hash with the table id and then with the version id.
 */
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Data.Caching
{
    internal sealed class TableCacheKey : DataContainerCacheKey
    {
        private readonly int _tableId;
        private readonly int _versionId;
        private readonly string _connectionString;

        public TableCacheKey(ITableInfo tableInfo, IDataVersionInfo versionInfo, string connectionString)
        {
            _tableId = tableInfo.InfoId;
            _versionId = versionInfo.InfoId;
            _connectionString = connectionString;
        }

        public override int GetHashCode()
        {
            return HashCodeUtility.CombinePersistableHashCode(
                HashCodeUtility.CombinePersistableHashCode(HashCodeUtility.GetPersistableHashCode(_connectionString), _tableId),
                _versionId);
        }

        public override bool Equals(DataContainerCacheKey key)
        {
            var other = key as TableCacheKey;
            if (other == null)
                return false;
            return other._tableId == _tableId && other._versionId == _versionId && other._connectionString == _connectionString;
        }

        public override bool Equals(object obj)
        {
            // Null and non-TableCacheKey objects give false; all others take the typed comparison.
            var other = obj as TableCacheKey;
            return other != null && Equals(other);
        }
    }
}
