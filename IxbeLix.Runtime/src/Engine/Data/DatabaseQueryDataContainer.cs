/*
 * Runs a stored database query for the rule engine and builds the calls that compiled rule
 * functions make into data containers. DatabaseQueryDataContainer matches positional argument
 * arrays to the query's declared parameters. It gets the connection from the engine's data
 * provider on each call and returns plain-execute, row-set, scalar or value-list results. Row-set
 * reads go through the shared query cache when the query's CacheTimeout is positive, while Execute
 * always goes straight to the connection. Call counts and cache-hit counts are kept with
 * Interlocked. DataContainerExpressions resolves the interface methods once and emits
 * expression-tree calls to them, so compiled code works with whichever container instance it is
 * given.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using System.Data;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data.Caching;

namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class DatabaseQueryDataContainer : IQueryDataContainer
    {
        /// <summary>
        /// Shared row-set cache; keys from CreateCacheKey must separate every input that can change
        /// the rows.
        /// </summary>
        private readonly IDataQueryCache _dataQueryCache;
        private readonly IDatabaseSqlQueryInfo _queryInfo;
        private readonly string _connectionString;
        private readonly string _queryText;
        /// <summary>
        /// Incremented by each Execute and ExecuteRows call (ExecuteScalar and ToList count through
        /// ExecuteRows), whether or not the cache answers.
        /// </summary>
        private int _queryCount;
        /// <summary>
        /// Incremented only when GetOrAdd returned without running the factory.
        /// </summary>
        private int _queryCacheHits;

        private string CreateCacheKey(bool firstOnly, DatabaseQueryArgument[] args)
        {
            // Connection string, first-row flag, timeout, query text and every argument all go
            // into the key, so a first-row-only read and a full read of the same query never share
            // an entry.
            return $"DQ:{_connectionString}:{firstOnly}:{_queryInfo.CacheTimeout}:{_queryText}:{string.Concat(args.Select(arg => CreateArgumentKeyPart(arg.ArgumentValue)))}";
        }

        /// <summary>
        /// Length-prefixes each value so that argument boundaries stay unambiguous: ("a","bc")
        /// gives "V1:aV2:bc" while ("ab","c") gives "V2:abV1:c". Null and DBNull both give "N;",
        /// which differs from an empty string's "V0:".
        /// </summary>
        private static string CreateArgumentKeyPart(object value)
        {
            if (value == null || value is DBNull)
            {
                return "N;";
            }
            var text = value.ToString() ?? string.Empty;
            return "V" + text.Length + ":" + text;
        }

        /// <summary>
        /// Pairs arguments with the declared parameters by position; for example, 2 declared
        /// parameters and 3 arguments throws with "2" and "3".
        /// </summary>
        private DatabaseQueryArgument[] PrepareArguments(object[] args)
        {
            if (_queryInfo.Parameters.Count != args.Length)
            {
                throw EngineExceptionFactory.QueryArgumentCountMismatch(_queryInfo.Parameters.Count.ToString(), args.Length.ToString());
            }

            // Null arguments become DBNull.Value so that the connection receives a database null;
            // the count check above means Zip drops nothing.
            var preparedParams = _queryInfo.Parameters
                .Zip(args.Select(arg => arg ?? DBNull.Value), (info, argValue) => new DatabaseQueryArgument(info, argValue))
                .ToArray();

            return preparedParams;
        }

        /// <summary>
        /// Runs the query on a connection resolved per call from the query's Connection info. With
        /// firstRowOnly the set is rebuilt with at most the first row and keeps the output
        /// parameters, so 3 rows become 1 and 0 rows stay an empty array.
        /// </summary>
        private DataQueryResultSet InnerExecuteRows(RuleEngine engine, long frameId, bool firstRowOnly, string query, DatabaseQueryArgument[] preparedArgs)
        {
            var connection = engine.DataProvider.GetDatabaseConnection(_queryInfo.Connection);
            var rs = connection.ExecuteRows(engine, _queryInfo, frameId, query, preparedArgs);

            // Return only the first row if requested.
            if (firstRowOnly)
            {
                rs = (rs.Rows.Length > 0)
                    ? new DataQueryResultSet(new [] { rs.Rows[0] }, rs.OutputParameters)
                    : new DataQueryResultSet(new ValueAccessor[0], rs.OutputParameters);
            }

            return rs;
        }

        /// <summary>
        /// Only the connection's string is kept; the live connection is looked up again from the
        /// engine on every run. Each instance gets a fresh DataContainerId.
        /// </summary>
        public DatabaseQueryDataContainer(IxbeLix.Runtime.Engine.Data.Caching.IDataQueryCache dataQueryCache, IDatabaseSqlQueryInfo info, IDatabaseConnection connection, string queryText)
        {
            DataContainerId = Guid.NewGuid();

            _dataQueryCache = dataQueryCache;
            _queryInfo = info;
            _connectionString = connection.ConnectionString;
            _queryText = queryText;
        }

        public IInfo Info
        {
            get { return _queryInfo.Connection; }
        }

        public Guid DataContainerId { get; private set; }

        /// <summary>
        /// Runs the query for its return value and output parameters without consulting the cache,
        /// so repeated calls each reach the connection.
        /// </summary>
        public DataQueryExecuteResult Execute(RuleEngine engine, long frameId, object[] args)
        {
            // Count this query
            Interlocked.Increment(ref _queryCount);
            
            // Get the connection
            var connection = engine.DataProvider.GetDatabaseConnection(_queryInfo.Connection);

            // Prepare the call and parameters
            var preparedArgs = PrepareArguments(args);

            // Execute the command
            return connection.Execute(engine, _queryInfo, frameId, _queryText, preparedArgs);
        }

        /// <summary>
        /// TakeFirstRow trims the rows inside ExecuteRows, while ExpectOnlyOneRow fetches every row
        /// and throws when more than one arrives. With no row, the default value is wrapped as a
        /// single value: 0 rows with a default of 5 gives a row reading 5.
        /// </summary>
        public DataQueryScalarResult ExecuteScalar(RuleEngine engine, long frameId, object[] args, ScalarResultRowsBehavior rowsBehavior, object defaultValue = null)
        {
            var rs = ExecuteRows(engine, frameId, args, rowsBehavior == ScalarResultRowsBehavior.TakeFirstRow);
            if (rowsBehavior == ScalarResultRowsBehavior.ExpectOnlyOneRow && rs.Rows.Length > 1)
            {
                throw new InvalidOperationException(string.Format("Expected 0 or 1 rows, received {0}.", rs.Rows.Length));
            }
            return new DataQueryScalarResult(rs.Rows.FirstOrDefault() ?? new SingleValueValueAccessor(defaultValue), rs.OutputParameters);
        }

        public DataQueryResultSet ExecuteRows(RuleEngine engine, long frameId, object[] args, bool firstRowOnly)
        {
            // Arguments are prepared before counting, so an argument count mismatch throws without
            // incrementing QueryCount.
            var preparedArgs = PrepareArguments(args);

            Interlocked.Increment(ref _queryCount);

            // Assume a cache hit until the factory runs
            var cacheHit = true;
            // The factory clears the flag only when the cache has to run it, and that is how a hit
            // is told apart from a miss.
            Func<DataQueryResultSet> execute = () =>
            {
                cacheHit = false;
                return InnerExecuteRows(engine, frameId, firstRowOnly, _queryText, preparedArgs);
            };

            // A CacheTimeout of zero or less disables caching; a positive value is the lifetime in
            // seconds, so 30 keeps the row set for 30 seconds.
            if (_queryInfo.CacheTimeout > 0)
            {
                string key = CreateCacheKey(firstRowOnly, preparedArgs);
                var result = _dataQueryCache.GetOrAdd(key, execute, TimeSpan.FromSeconds(_queryInfo.CacheTimeout));
                // If we hit the cache, update the info
                if (cacheHit)
                {
                    Interlocked.Increment(ref _queryCacheHits);
                }
                return result;
            }

            return InnerExecuteRows(engine, frameId, firstRowOnly, _queryText, preparedArgs);
        }

        public ValueListDataContainer ToList(RuleEngine engine, IDataInfo info, long frameId, RuleSessionDataProvider dataCache, string valueColumn, string displayColumn, object[] args)
        {
            // Reads every row, never only the first, and hands them to ValueListDataContainer with
            // the chosen value and display columns.
            var rows = ExecuteRows(engine, frameId, args, false);
            return ValueListDataContainer.FromRowset(dataCache, info, rows.Rows, valueColumn, displayColumn);
        }

        public string Name
        {
            get { return _queryInfo.Name; }
        }

        public int QueryCount
        {
            get { return _queryCount; }
        }

        public int QueryCacheHits
        {
            get { return _queryCacheHits; }
        }
    }

    /// <summary>
    /// Holds the interface MethodInfos that compiled rule functions call on table and query
    /// containers.
    /// </summary>
    internal static class DataContainerExpressions
    {
        private static readonly MethodInfo _getTableExecuteScalarMethodInfo;
        private static readonly MethodInfo _getQueryExecuteMethodInfo;
        private static readonly MethodInfo _getQueryExecuteScalarMethodInfo;
        private static readonly MethodInfo _getQueryExecuteRowsMethodInfo;
        private static readonly MethodInfo _getQueryToListMethodInfo;

        /// <summary>
        /// The dummy containers exist only so that method groups can be cast to delegates and their
        /// MethodInfo read. GetInterfaceDefinition is applied against the interface type, so the
        /// emitted calls target the interface method, not the dummy class. Each delegate type has
        /// to match the interface signature or the cast does not compile.
        /// </summary>
        static DataContainerExpressions()
        {
            ITableDataContainer dummyTable = new InlineTableDataContainer(null, new InlineTableVersionInfo(), null);
            IQueryDataContainer dummyQuery = new TableQueryDataContainer(null, new TableSqlQueryInfo(), dummyTable, string.Empty);

            _getTableExecuteScalarMethodInfo = ((Func<RuleEngine, IDataInfo, long, ScalarResultRowsBehavior, string, string, object, DataQueryScalarResult>)dummyTable.ExecuteScalar).Method.GetInterfaceDefinition(typeof(ITableDataContainer));
            _getQueryExecuteMethodInfo = ((Func<RuleEngine, long, object[], DataQueryExecuteResult>)dummyQuery.Execute).Method.GetInterfaceDefinition(typeof(IQueryDataContainer));
            _getQueryExecuteScalarMethodInfo = ((Func<RuleEngine, long, object[], ScalarResultRowsBehavior, object, DataQueryScalarResult>)dummyQuery.ExecuteScalar).Method.GetInterfaceDefinition(typeof(IQueryDataContainer));
            _getQueryExecuteRowsMethodInfo = ((Func<RuleEngine, long, object[], bool, DataQueryResultSet>)dummyQuery.ExecuteRows).Method.GetInterfaceDefinition(typeof(IQueryDataContainer));
            _getQueryToListMethodInfo = ((Func<RuleEngine, IDataInfo, long, RuleSessionDataProvider, string, string, object[], ValueListDataContainer>)dummyQuery.ToList).Method.GetInterfaceDefinition(typeof(IQueryDataContainer));
        }

        public static Expression TableDataContainer_ExecuteScalar(FunctionCompileContext compileContext, Expression tableContainer,
            Expression info, Expression column, ScalarResultRowsBehavior behavior, Expression filter, Expression defaultValue)
        {
            // Argument order follows ExecuteScalar on the table interface: engine, info converted
            // to IDataInfo, frame id, behaviour as a constant, column, filter and default value.
            return ExpressionFactory.Call(tableContainer, _getTableExecuteScalarMethodInfo,
                new[] {compileContext.EngineExpr, Expression.Convert(info, typeof(IDataInfo)), compileContext.FrameIdExpr, Expression.Constant(behavior), column, filter, defaultValue }
            );
        }

        public static Expression QueryDataContainer_Execute(FunctionCompileContext compileContext, Expression queryContainer, Expression args)
        {
            return ExpressionFactory.Call(queryContainer, _getQueryExecuteMethodInfo,
                compileContext.EngineExpr, compileContext.FrameIdExpr, args
                );
        }

        public static Expression QueryDataContainer_ExecuteScalar(FunctionCompileContext compileContext, Expression queryContainer, Expression args, ScalarResultRowsBehavior behavior, Expression defaultValue)
        {
            // The behaviour is fixed at compile time as a constant, while the default value stays
            // a runtime expression.
            return ExpressionFactory.Call(queryContainer, _getQueryExecuteScalarMethodInfo,
                compileContext.EngineExpr, compileContext.FrameIdExpr, args, Expression.Constant(behavior), defaultValue
            );
        }

        public static Expression QueryDataContainer_ExecuteRows(FunctionCompileContext compileContext, Expression queryContainer, Expression args, Expression firstRowOnly)
        {
            return ExpressionFactory.Call(queryContainer, _getQueryExecuteRowsMethodInfo,
                compileContext.EngineExpr, compileContext.FrameIdExpr, args, firstRowOnly
            );
        }

        public static Expression QueryDataContainer_ToList(FunctionCompileContext compileContext, Expression queryContainer, Expression info, Expression valueColumn, Expression displayColumn, Expression args)
        {
            // The compile context's data provider expression becomes the RuleSessionDataProvider
            // that ToList forwards to ValueListDataContainer.
            return ExpressionFactory.Call(queryContainer, _getQueryToListMethodInfo,
                compileContext.EngineExpr, Expression.Convert(info, typeof(IDataInfo)), compileContext.FrameIdExpr, compileContext.DataProviderExpr, valueColumn, displayColumn, args
            );
        }
    }
}
