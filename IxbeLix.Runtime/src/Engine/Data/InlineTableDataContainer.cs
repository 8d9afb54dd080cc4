/*
 * Answers table queries from an in-memory DataTable. ExecuteRows substitutes the query parameters
 * into the filter text as literals and selects matching rows with DataTable.Select, optionally
 * sorted. Each row is projected into a value accessor holding all columns or only the named ones.
 * With a non-zero cache timeout, the result goes through the shared query cache, keyed on the
 * table's object id and the substituted filter. Query and cache-hit counts are kept with
 * Interlocked, and each exception raised during the work is rewrapped as a data-operation error.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using IxbeLix.Repository.Infos;
using System.Globalization;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Data.Caching;

namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class InlineTableDataContainer : TableDataContainer
    {
        private readonly IDataQueryCache _dataQueryCache;
        private readonly DataTable _table;
        private int _queryCount;
        private int _queryCacheHit;

        /// <summary>
        /// Builds one row's values for the requested names. A missing column throws, and a column
        /// requested twice is added once, keyed by the table's own column name.
        /// </summary>
        private static ValueAccessor SelectColumnsByName(IDataInfo info, string[] columns, DataRow datarow)
        {
            var retVal = new AdHocValueAccessor();
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var columnName in columns)
            {
                var dataColumn = datarow.Table.Columns[columnName];
                if (dataColumn == null)
                {
                    throw EngineExceptionFactory.SqlQueryCannotFindColumn(columnName, info.Name);
                }
                if (!retVal.ContainsKey(dataColumn.ColumnName))
                {
                    retVal.Add(dataColumn.ColumnName, datarow[dataColumn]);
                }
                
            }
            return retVal;
        }

        private static ValueAccessor SelectColumnsWildcard(DataRow datarow)
        {
            var retVal = new AdHocValueAccessor();
            foreach (DataColumn column in datarow.Table.Columns)
            { 
                retVal.Add(column.ColumnName, datarow[column]); 
            }

            return retVal;
        }

        /// <summary>
        /// The key uses the filter after substitution, so different parameter values give different
        /// keys. The cache's object id for the table keeps two inline tables with equal filters
        /// apart.
        /// </summary>
        private string CreateCacheKey(string[] columnNames, string filter, string orderBy, TimeSpan cacheTimeout)
        {
            return $"ITQ:{_dataQueryCache.GetObjectId(_table)}:{cacheTimeout.TotalSeconds}:{string.Join(",", columnNames)}:{filter}:{orderBy}";
        }

        public InlineTableDataContainer(IDataQueryCache dataQueryCache, IInlineTableVersionInfo version, DataTable table)
            : base(version)
        {
            _dataQueryCache = dataQueryCache;
            _table = table;
        }

        public DataTable Table
        {
            get { return _table; }
        }

        public override string GetBooleanLiteral(bool value)
        {
            // These words are literals in DataTable expression syntax, unlike the 1 and 0 used for
            // database tables.
            return value ? "true" : "false";
        }
        public override string ConnectionString
        {
            get
            {
                throw new NotImplementedException("InlineTables have no ConnectionString.");
            }
        }

        public override DataQueryResultSet ExecuteRows(RuleEngine engine, IDataInfo info, long frameId, TimeSpan cacheTimeout, string[] columnNames, out bool cacheHit, QueryParameter[] args, string filter = null, string orderBy = null)
        {
            Func<DataRow, ValueAccessor> selectColumns;
            Interlocked.Increment(ref _queryCount);
            // Only a lone "*" selects every column; a "*" among other names is looked up as a
            // column name.
            if (columnNames.Length == 1 && columnNames[0] == "*")
            {
                selectColumns = SelectColumnsWildcard;
            }
            else
            {
                selectColumns = dataRow => SelectColumnsByName(info, columnNames, dataRow);
            }

            var parsedFilter = GetPopulatedQueryText(filter, args);

            bool wasCached = true;
            // Picks the DataTable.Select overload by which of filter and sort is blank, passing a
            // null filter when only sorting.
            Func<DataQueryResultSet> getAndCacheRecords = () =>
            {
                wasCached = false;
                if (string.IsNullOrWhiteSpace(parsedFilter) && string.IsNullOrWhiteSpace(orderBy))
                {
                    return new DataQueryResultSet(_table.Select().Select(selectColumns).ToArray());
                }
                if (string.IsNullOrWhiteSpace(parsedFilter))
                {
                    return new DataQueryResultSet(_table.Select(null, orderBy).Select(selectColumns).ToArray());
                }
                if (string.IsNullOrWhiteSpace(orderBy))
                {
                    return new DataQueryResultSet(_table.Select(parsedFilter).Select(selectColumns).ToArray());
                }
                return new DataQueryResultSet(_table.Select(parsedFilter, orderBy).Select(selectColumns).ToArray());
             };

            try
            {
                // TimeSpan.Zero means no caching; any other value serves as both a key part and
                // the entry lifetime.
                if (cacheTimeout != TimeSpan.Zero)
                {
                    var key = CreateCacheKey(columnNames, parsedFilter, orderBy, cacheTimeout);
                    var cachedValue = _dataQueryCache.GetOrAdd(key, getAndCacheRecords, cacheTimeout);
                    if (wasCached)
                    {
                        Interlocked.Increment(ref _queryCacheHit);
                    }
                    cacheHit = wasCached;
                    return cachedValue;
                }
                cacheHit = false;
                return getAndCacheRecords();

            }
            catch (Exception ex)
            {
                // Each failure, including the missing-column error from SelectColumnsByName,
                // reaches the caller wrapped with its original message and inner exception.
                throw EngineExceptionFactory.ErrorDurringDataOperation(ex.Message, ex);
            }
        }

        private string GetPopulatedQueryText(string filter, QueryParameter[] inArgs)
        {
            var args = inArgs.Select((p, i) => new { Parameter = p, Index = i })
               .OrderByDescending(o => o.Parameter.FieldName.Length)
               .ToList();

            for (int i = 0; i < args.Count; i++)
            {
                var arg = args[i];
                var fieldValue = ResolveArgumentValueAsString(arg.Parameter);
                filter = filter.Replace(arg.Parameter.FieldName, fieldValue);
            }
            return filter;
        }

        /// <summary>
        /// Decimals use the invariant culture, so the separator is a dot, and dates and strings are
        /// single-quoted by GetSqlQuotes. Any other data type returns null, which string.Replace
        /// treats as empty, so that field name is removed from the filter.
        /// </summary>
        private static string ResolveArgumentValueAsString(QueryParameter arg)
        {
            var argValue = arg.FieldValue;
            if (arg.FieldDataType is BooleanDataTypeInfo)
            {
                return ImplicitCaster.Convert<bool>(argValue).ToString();
            }
            if (arg.FieldDataType is DecimalDataTypeInfo)
            {
                return ImplicitCaster.Convert<decimal>(argValue).ToString(CultureInfo.InvariantCulture);
            }
            if (arg.FieldDataType is IntegerDataTypeInfo)
            {
                return ImplicitCaster.Convert<long>(argValue).ToString();
            }
            if (arg.FieldDataType is DateTimeDataTypeInfo)
            {
                return GetSqlQuotes(ImplicitCaster.Convert<DateTime>(argValue).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (arg.FieldDataType is DateDataTypeInfo)
            {
                return GetSqlQuotes(ImplicitCaster.Convert<DateTime>(argValue).ToString("yyyy-MM-dd"));
            }
            if (arg.FieldDataType is StringDataTypeInfo)
            {
                return GetSqlQuotes(argValue.ToString());
            }
            return null;

        }

        public override int QueryCount { get { return _queryCount; } }

        public override int QueryCacheHits { get { return _queryCacheHit; } }

        /// <summary>
        /// Wraps the text in single quotes and doubles any quote inside it, so it's becomes
        /// 'it''s'.
        /// </summary>
        private static string GetSqlQuotes(string sql)
        {
            return $"'{sql.Replace("'", "''")}'";
        }
    }
}
