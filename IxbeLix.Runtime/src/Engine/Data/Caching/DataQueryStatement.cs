/*
 * Immutable carrier for the parts of a query: column names, table name, where clause and order-by
 * clause. Each is stored exactly as passed, with no null checks. It derives from
 * IDataQueryCacheItem, which adds no members.
 */
namespace IxbeLix.Runtime.Engine.Data.Caching
{
    internal sealed class DataQueryStatement : IDataQueryCacheItem
    {
        private readonly string[] _columnNames;
        private readonly string _tableName;
        private readonly string _whereClause;
        private readonly string _orderByClause;

        public DataQueryStatement(string[] columnNames, string tableName, string whereClause, string orderByClause)
        {
            _columnNames = columnNames;
            _tableName = tableName;
            _whereClause = whereClause;
            _orderByClause = orderByClause;
        }

        public string[] ColumnNames
        {
            get
            {
                // Returns the caller's array itself, so changing its elements changes this
                // statement.
                return _columnNames;
            }
        }

        public string TableName
        {
            get
            {
                return _tableName;
            }
        }

        public string WhereClause
        {
            get
            {
                return _whereClause;
            }
        }

        public string OrderByClause
        {
            get
            {
                return _orderByClause;
            }
        }
    }
}
