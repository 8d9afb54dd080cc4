/*
 * Base class for table data sources: it takes identity, name and cache timeout from the version
 * info and builds scalar and value-list queries on top of the ExecuteRows each subclass
 * implements. Subclasses supply query execution, boolean literal formatting, the connection string
 * and the query counters.
 */
using System;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Data
{
    internal abstract class TableDataContainer : ITableDataContainer
    {
        protected readonly IDataVersionInfo _versionInfo;

        protected TableDataContainer(IDataVersionInfo versionInfo)
        {
            // A new Guid per instance, so two containers over the same data source still have
            // different ids.
            DataContainerId = Guid.NewGuid();
            _versionInfo = versionInfo;
        }

        public void ClearResultCache()
        {
        }
        
        public IInfo Info
        {
            get { return _versionInfo; }
        }

        public Guid DataContainerId { get; private set; }

        /// <summary>
        /// Queries only columnName, with no parameters and with this container's cache timeout.
        /// With ExpectOnlyOneRow, two or more rows throw; any other behavior takes the first row.
        /// An empty result yields defaultValue wrapped as a single value.
        /// </summary>
        public DataQueryScalarResult ExecuteScalar(RuleEngine engine, IDataInfo info, long frameId, ScalarResultRowsBehavior rowsBehavior, string columnName, string filter = null, Object defaultValue = null)
        {
            var dummy = false;
            var queryParams = new QueryParameter[0];
            var queryResults = ExecuteRows(engine, info, frameId, CacheTimeout, new [] {columnName}, out dummy, queryParams, filter);
            if (rowsBehavior == ScalarResultRowsBehavior.ExpectOnlyOneRow && queryResults.Rows.Length > 1)
            {
                throw new InvalidOperationException(string.Format("Expected 0 or 1 rows, received {0}.", queryResults.Rows.Length));
            }
            return new DataQueryScalarResult(queryResults.Rows.FirstOrDefault() ?? new SingleValueValueAccessor(defaultValue),
                                             queryResults.OutputParameters);
        }

        public ValueListDataContainer ToList(RuleEngine engine, IDataInfo info, long frameId, RuleSessionDataProvider dataProvider, string valueColumn, string displayColumn)
        {
            // A blank display column requests the value column only.
            var columnNames = string.IsNullOrWhiteSpace(displayColumn) ? new[] { valueColumn } : new[] { valueColumn, displayColumn };

            var unused = false;
            var queryResults = ExecuteRows(engine, info, frameId, CacheTimeout, columnNames, out unused, new QueryParameter[0]);

            var valueListData = ValueListDataContainer.FromRowset(dataProvider, info, queryResults.Rows, valueColumn, displayColumn);
            return valueListData;
        }

        public string Name
        {
            get { return _versionInfo.DataSourceName; }
        }

        public TimeSpan CacheTimeout
        {
            // The version info holds the timeout in seconds, so a value of 300 gives five minutes.
            get { return TimeSpan.FromSeconds(_versionInfo.CacheTimeout); }
        }

        public abstract string GetBooleanLiteral(bool value);

        public abstract string ConnectionString { get; }

        public abstract DataQueryResultSet ExecuteRows(RuleEngine engine, IDataInfo info, long frameId, 
            TimeSpan cacheTimeout, string[] columnNames, out bool cacheHit, 
            QueryParameter[] queryParameters, 
            string filter = null, string orderBy = null);

        public abstract int QueryCount { get; }

        public abstract int QueryCacheHits { get; }
    }
}
