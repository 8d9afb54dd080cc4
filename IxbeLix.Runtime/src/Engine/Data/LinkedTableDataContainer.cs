/*
 * Queries a table in an external database for the rule engine. ExecuteRows builds a SELECT
 * statement from the table name, columns, filter and sort, and turns each QueryParameter into a
 * typed DatabaseQueryArgument. It runs the statement on the connection that the engine's data
 * provider returns for the table's version info. With a non-zero cache timeout, the row set goes
 * through the shared query cache. Query and cache-hit counts are kept with Interlocked, and each
 * failure is rewrapped as a data-operation error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxbeLix.Repository.Infos;
using SysData = System.Data;
using System.Threading;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Data.Caching;

namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class LinkedTableDataContainer : TableDataContainer
    {
        private readonly IDataQueryCache _dataQueryCache;
        private readonly ITableInfo _tableInfo;
        private readonly string _connectionString;
        private readonly string _tableName;
        private int _queryCount;
        private int _queryCacheHit;
        private string CreateCacheKey(string[] columnNames, string filter, DatabaseQueryArgument[] args, string orderBy, TimeSpan cacheTimeout)
        {
            // Each argument value carries its length and a null one is keyed apart from an empty
            // string, so commas in a value or a null cannot make two argument lists share a key.
            var argValues = args.Select(x => x.ArgumentValue == null ? "N;" : "V" + x.ArgumentValue.ToString().Length + ":" + x.ArgumentValue);
            // The filter slot receives the full generated SQL, which already contains the filter
            // and sort. Connection string, timeout, columns and table name complete the key.
            return $"LTQ:{_connectionString}:{cacheTimeout.TotalSeconds}:{string.Join(",", columnNames)}:{_tableName}:{filter}:{string.Concat(argValues)}:{orderBy}";
        }

        /// <summary>
        /// The source table name and connection string are fixed at construction; the connection
        /// itself is resolved again for each query.
        /// </summary>
        public LinkedTableDataContainer(IDataQueryCache dataQueryCache, ITableInfo tableInfo, IDatabaseTableVersionInfo versionInfo, IDatabaseConnection connection)
            : base(versionInfo)
        {
            _dataQueryCache = dataQueryCache;
            _tableInfo = tableInfo;
            _tableName = versionInfo.SourceTableName;
            _connectionString = connection.ConnectionString;
        }
        /// <summary>
        /// Filter and sort are inserted as given, with no substitution, and parameter values travel
        /// separately. Columns a,b, table T, filter x=1 and no sort give "SELECT a,b FROM T WHERE
        /// x=1".
        /// </summary>
        private static string FormatSql(string tableName, IEnumerable<string> columns, string @where, string orderBy)
        {
            var cols = string.Join(",", columns);
            if (string.IsNullOrWhiteSpace(@where) && string.IsNullOrWhiteSpace(orderBy))
            {
                return String.Concat("SELECT ", cols, " FROM ", tableName);
            }
            if (string.IsNullOrWhiteSpace(@where))
            {
                return String.Concat("SELECT ", cols, " FROM ", tableName, " ORDER BY ", orderBy);
            }
            if (string.IsNullOrWhiteSpace(orderBy))
            {
                return string.Concat("SELECT ", cols, " FROM ", tableName, " WHERE ", where);
            }

            return string.Concat("SELECT ", cols, " FROM ", tableName, " WHERE ", where, " ORDER BY ", orderBy);
        }

        public override string GetBooleanLiteral(bool value)
        {
            // Database tables receive booleans as 1 and 0.
            return value ? "1" : "0";
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
        }

        public override DataQueryResultSet ExecuteRows(RuleEngine engine, IDataInfo info, long frameId, TimeSpan cacheTimeout, string[] columnNames, out bool cacheHit, QueryParameter[] args, string filter = null, string orderBy = null)
        {
            // When the caller passes the table's version info, the connection is given the table
            // info instead.
            IDataInfo instrumentationInfo = info is IDatabaseTableVersionInfo ? _tableInfo : info;
            var queryText = FormatSql(_tableName, columnNames, filter, orderBy);
            var preparedArgs = PrepareArguments(args);
            Interlocked.Increment(ref _queryCount);
            try
            {
                // A zero timeout bypasses the cache and runs the statement directly.
                if (cacheTimeout != TimeSpan.Zero)
                {
                    // Stays true unless the cache runs the factory, which marks a miss.
                    bool wasCached = true;
                    Func<DataQueryResultSet> getAndCacheRecords = () =>
                    {
                        wasCached = false;
                        var connection = engine.DataProvider.GetDatabaseConnection(((IDatabaseTableVersionInfo)_versionInfo).Connection);
                        var rows = connection.ExecuteRows(engine, instrumentationInfo, frameId, queryText, preparedArgs);
                        return rows;
                    };

                    var key = CreateCacheKey(columnNames, queryText, preparedArgs, orderBy, cacheTimeout);
                    var cachedValue = _dataQueryCache.GetOrAdd(key, getAndCacheRecords, cacheTimeout);
                    if (wasCached)
                    {
                        Interlocked.Increment(ref _queryCacheHit);
                    }
                    cacheHit = wasCached;
                    return cachedValue;
                }
                cacheHit = false;
                var dbConnection = engine.DataProvider.GetDatabaseConnection(((IDatabaseTableVersionInfo)_versionInfo).Connection);
                return dbConnection.ExecuteRows(engine, instrumentationInfo, frameId, queryText, preparedArgs);
            }
            catch (Exception ex)
            {
                throw EngineExceptionFactory.ErrorDurringDataOperation(ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds one input parameter per argument at its position, named after the field name and
        /// converted to the CLR type for its data type. Null dates and date-times become 1 January
        /// 1900, and any other type is converted to string.
        /// </summary>
        private static DatabaseQueryArgument[] PrepareArguments(QueryParameter[] args)
        {
            var queryArgs = new List<DatabaseQueryArgument>();
            for (var i = 0; i < args.Length; i++)
            {
                object argValue = null;
                var a = args[i];
                var parameterInfo = new IxbeLix.Repository.Infos.ParameterInfo
                {
                    InfoId = 0,
                    ParameterDirection = SysData.ParameterDirection.Input,
                    ParameterIndex = i,
                    ParameterName = a.FieldName,
                    ParameterType = a.FieldDataType
                };

                if (a.FieldDataType is BooleanDataTypeInfo)
                {
                    // a boolean type was passed
                    argValue = ImplicitCaster.Convert<bool>(a.FieldValue);
                }
                else if (a.FieldDataType is IntegerDataTypeInfo)
                {
                    // a number type was passed
                    argValue = ImplicitCaster.Convert<long>(a.FieldValue);
                }
                else if (a.FieldDataType is DecimalDataTypeInfo)
                {
                    argValue = ImplicitCaster.Convert<decimal>(a.FieldValue);
                }
                else if (a.FieldDataType is DateDataTypeInfo)
                {
                    argValue = (a.FieldValue == null) ? new Date(1900, 1, 1) : ImplicitCaster.Convert<Date>(a.FieldValue);
                }
                else if (a.FieldDataType is DateTimeDataTypeInfo)
                {
                    argValue = (a.FieldValue == null) ? new DateTime(1900, 1, 1) : ImplicitCaster.Convert<DateTime>(a.FieldValue);
                }
                else
                {
                    argValue = ImplicitCaster.Convert<string>(a.FieldValue);
                }

                queryArgs.Add(new DatabaseQueryArgument(parameterInfo, argValue));
            }
            return queryArgs.ToArray();
        }

        public override int QueryCount
        {
            get { return _queryCount; }
        }

        public override int QueryCacheHits
        {
            get { return _queryCacheHit; }
        }
    }
}
