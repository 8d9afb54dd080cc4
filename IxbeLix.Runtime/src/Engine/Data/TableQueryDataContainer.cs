/*
 * Runs a stored SQL-style query against a table data container. The query text is parsed into
 * columns and where, order-by and limit clauses, and the result is cached. Each execution checks
 * the argument count, turns the arguments into typed query parameters in declaration order, and
 * passes the parsed parts to the table container's ExecuteRows. Query and cache-hit counts use
 * interlocked increments so that concurrent executions do not lose updates.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Runtime.Engine.Data.Caching;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class TableQueryDataContainer : IQueryDataContainer
    {
        private readonly IDataQueryCache _dataQueryCache;
        private readonly ITableSqlQueryInfo _queryInfo;
        private readonly ITableDataContainer _tableContainer;
        private readonly string _queryText;
        private int _queryCount;
        private int _queryCacheHit;

        public TableQueryDataContainer(IDataQueryCache dataQueryCache, ITableSqlQueryInfo queryInfo, ITableDataContainer tableContainer, string queryText)
        {
            DataContainerId = Guid.NewGuid();
            _dataQueryCache = dataQueryCache;
            _queryInfo = queryInfo;
            _tableContainer = tableContainer;
            _queryText = queryText;
        }

        private DataQueryResultSet InnerExecuteRows(RuleEngine engine, long frameId, string queryText, object[] args, bool firstRowOnly)
        {
            // Keyed by query text and kept for 365 days, so each distinct text is parsed once.
            var parsedQuery = _dataQueryCache.GetOrAdd(queryText, () =>
            {
                string[] columnNames;
                string whereClause;
                string orderByClause;
                string limitClause;
                SqlQueryParser.ParseQuery(queryText, out columnNames, out whereClause, out orderByClause, out limitClause);

                return new DataQueryStatement(columnNames, whereClause, orderByClause, limitClause);
            }, TimeSpan.FromDays(365));

            // Remaining error-checking of query parameters (e.g. domain checks) need to happen here.
            if (_queryInfo.Parameters.Count != args.Length)
            {
                throw EngineExceptionFactory.QueryArgumentCountMismatch(_queryInfo.Parameters.Count.ToString(), args.Length.ToString());
            }

            // Parameters and arguments are paired by position, so the first declared parameter
            // gets args[0]. Zip stops at the shorter list, which is why the count check above must
            // run first.
            var queryParameters = _queryInfo.Parameters.Zip(args, (info, argValue) => new QueryParameter(info.ParameterName, ResolveParameterType(info.ParameterType),
                                                                                                         ResolveArgumentValue(info.ParameterType, argValue))).ToArray();

            var cacheHit = false;
            // The cache timeout comes from the query info, in seconds, not from the table
            // container.
            var result = _tableContainer.ExecuteRows(engine, _queryInfo, frameId, TimeSpan.FromSeconds(_queryInfo.CacheTimeout), parsedQuery.ColumnNames, out cacheHit, queryParameters.ToArray(), parsedQuery.WhereClause, parsedQuery.OrderByClause);
            Interlocked.Increment(ref _queryCount);
            if (cacheHit)
            {
                Interlocked.Increment(ref _queryCacheHit);
            }

            // The trim to one row happens after execution, so the underlying query still returns
            // all rows; an empty result gives an empty row set.
            if (!firstRowOnly)
            {
                return result;
            }

            var firstRowResult = new DataQueryResultSet(result.Rows.Length > 0 ? new[] {result.Rows[0]} : new ValueAccessor[0]);
            return firstRowResult;
        }
        
        /// <summary>
        /// Checks the type flags in a fixed order and returns a new runtime type for the first one
        /// set; an unsupported type yields null.
        /// </summary>
        private static DataTypeInfo ResolveParameterType(IDataTypeInfo type)
        {
            return type.IsBoolean ? new BooleanDataTypeInfo()
                    : type.IsDecimal ? new DecimalDataTypeInfo()
                    : type.IsInteger ? new IntegerDataTypeInfo()
                    : type.IsDate ? new DateDataTypeInfo()
                    : type.IsDateTime ? new DateTimeDataTypeInfo()
                    : type.IsString ? new StringDataTypeInfo()
                    : (DataTypeInfo)null;
        }

        /// <summary>
        /// Null arguments become typed defaults instead of null: false, 0m, 0L, 1 January 1900 as
        /// Date or DateTime, and the four-character string "NULL" for strings. Non-null strings use
        /// ToString, and other non-null values go through ImplicitCaster. The checks follow the
        /// same order as ResolveParameterType, and an unsupported type yields null.
        /// </summary>
        private static object ResolveArgumentValue(IDataTypeInfo type, object arg)
        {
            if (type.IsBoolean)
            {
                return arg != null && ImplicitCaster.Convert<bool>(arg);
            }

            if (type.IsDecimal)
            {
                return arg == null ? 0m : ImplicitCaster.Convert<decimal>(arg);
            }

            if (type.IsInteger)
            {
                return arg == null ? 0L : ImplicitCaster.Convert<long>(arg);
            }

            if (type.IsDate)
            {
                return arg == null ? new Date(1900, 1, 1) : ImplicitCaster.Convert<Date>(arg);
            }

            if (type.IsDateTime)
            {
                return arg == null ? new DateTime(1900, 1, 1) : ImplicitCaster.Convert<DateTime>(arg);
            }

            if (type.IsString)
            {
                return arg == null ? "NULL" : arg.ToString();
            }

            return null;
        }

        public IInfo Info
        {
            get { return _queryInfo; }
        }

        public Guid DataContainerId { get; private set; }

        public DataQueryExecuteResult Execute(RuleEngine engine, long frameId, object[] args)
        {
            // Always throws; callers use ExecuteRows, ExecuteScalar or ToList instead.
            throw new NotSupportedException();
        }

        public DataQueryScalarResult ExecuteScalar(RuleEngine engine, long frameId, object[] args, ScalarResultRowsBehavior rowsBehavior, object defaultValue = null)
        {
            // TakeFirstRow keeps only the first row. ExpectOnlyOneRow keeps all rows so that more
            // than one can be detected and rejected. An empty result falls back to defaultValue.
            var result = ExecuteRows(engine, frameId, args, rowsBehavior == ScalarResultRowsBehavior.TakeFirstRow);
            if (rowsBehavior == ScalarResultRowsBehavior.ExpectOnlyOneRow && result.Rows.Length > 1)
            {
                throw EngineExceptionFactory.SqlExecuteScalarExpectedZeroOrOneRow(result.Rows.Length.ToString());
            }
            return new DataQueryScalarResult(result.Rows.FirstOrDefault() ?? new SingleValueValueAccessor(defaultValue),
                                             result.OutputParameters);
        }

        public DataQueryResultSet ExecuteRows(RuleEngine engine, long frameId, object[] args, bool firstRowOnly)
        {
            // Inline tables accept only input parameters; a query declaring any other direction is
            // rejected before the arguments are checked.
            if (_tableContainer is InlineTableDataContainer)
            {
                var containsNonInputArgs = _queryInfo.Parameters.Any(parm => parm.ParameterDirection != ParameterDirection.Input);
                if (containsNonInputArgs)
                {
                    throw EngineExceptionFactory.InlineTableQueriesOnlySupportInputArgs();
                }
            }

            if (_queryInfo.Parameters.Count != args.Length)
            {
                throw EngineExceptionFactory.QueryArgumentCountMismatch(_queryInfo.Parameters.Count.ToString(), args.Length.ToString());
            }

            var result = InnerExecuteRows(engine, frameId, _queryText, args, firstRowOnly);

            return result;
        }

        public ValueListDataContainer ToList(RuleEngine engine, IDataInfo info, long frameId, RuleSessionDataProvider dataCache, string valueColumn, string displayColumn, object[] args)
        {
            // Fetches every row, then builds a value list from the given value and display
            // columns.
            var queryResults = ExecuteRows(engine, frameId, args, false);
            var valueListData = ValueListDataContainer.FromRowset(dataCache, info, queryResults.Rows, valueColumn, displayColumn);
            return valueListData;
        }

        public string Name { get { return _queryInfo.Name; } }

        /// <summary>
        /// Counts every execution, including those served from the table container's cache.
        /// </summary>
        public int QueryCount { get { return _queryCount; } }

        /// <summary>
        /// Incremented only when the table container reports a cache hit for the execution.
        /// </summary>
        public int QueryCacheHits { get { return _queryCacheHit; } }
    }
}
