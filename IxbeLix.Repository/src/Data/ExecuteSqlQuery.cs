/*
 * Runs a rule application's SQL query either against a database endpoint or against an in-memory
 * inline table, and returns the rows as a DataSet. The public and internal ExecuteQuery overloads
 * all call one private core, which applies data-element overrides and resolves the connection. It
 * then binds parameters in the form the provider expects (positional "?" for OleDb, ":" names for
 * Oracle, "@" names otherwise) and either runs a non-query or fills a DataSet, optionally through
 * the shared DataCache. Inline-table queries are split by regular expressions into fields, table,
 * WHERE and ORDER BY, with argument values written in as literals, and are evaluated with
 * DataTable.Select. Linked tables instead get the table name replaced by the source table name and
 * run on the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.ValueLists;
using System.Reflection;
using System.Text;

namespace IxbeLix.Repository.Data
{
    [Obfuscation(ApplyToMembers=true)]
    internal class ExecuteSqlQuery
    {
        /// <summary>
        /// The constructor is private because every member is static.
        /// </summary>
        private ExecuteSqlQuery()
        {
        }

        /// <summary>
        /// Exposes the same process-wide cache instance that the SELECT path reads and writes.
        /// </summary>
        public static DataCache DataCache
        {
            get { return ExecuteSqlQuery._dataCache; }
        }

        [Obfuscation]
        internal static string GetSqlQueryTableName(string queryText)
        {
            // Group 2 is the first run of non-whitespace after FROM. Because group 1 is greedy,
            // this is the last "FROM" surrounded by whitespace. For example, "SELECT a, b FROM
            // Rates WHERE x = 1" yields "Rates".
            Match m = _inlineSqlPattern.Match(queryText);

            if (!m.Success)
                throw new RuleException("The table name cannot be found in the query text.");
			
            return m.Groups[2].Captures[0].Value;
        }

        [Obfuscation]
        internal static DataSet ExecuteQuery(AnyDbConnection conn, SqlQuerySettings settings, string[] args, ExecStatInfo stats, int commandTimeout, out int modRowCount)
        {
            modRowCount = 0;
            DataSet resultsCollection = new DataSet();

            List<object> outputParams = new List<object>();
            // Uses the caller's connection wrapper and passes no version dates, overrides or value
            // list. The endpoint connection is therefore not looked up for DatabaseEndPoint
            // queries.
            resultsCollection = ExecuteQuery(conn, null, settings, args, null, null, null, stats, commandTimeout, out modRowCount, out outputParams);

            // Only the Execute command type fills outputParams. When it does, the result becomes a
            // one-row DataSet with one column per output parameter. Parameters "@total" and
            // "@status" give columns "total" and "status". An Execute with no output parameters
            // returns null here, so the count is then available only through modRowCount.
            if (outputParams.Count > 0)
            {
                DataSet parameterCollection = new DataSet();
                DataTable indParameter = new DataTable();
                foreach (IDbDataParameter dbParm in outputParams)
                {
                    // Drops the first character (the "@" or ":" prefix) and writes the shorter
                    // name back onto the parameter object. The second loop reads the column by
                    // that same stripped name, so both loops must see the renamed parameter.
                    dbParm.ParameterName = dbParm.ParameterName.Substring(1) ?? "";
                    DataColumn indOutputParam = new DataColumn(dbParm.ParameterName.ToString());
                    indParameter.Columns.Add(indOutputParam);
                }
                parameterCollection.Tables.Add(indParameter);
                DataRow newRowParameter = parameterCollection.Tables[0].NewRow();
                foreach (IDbDataParameter dbParm in outputParams)
                {
                    newRowParameter[dbParm.ParameterName.ToString()] = dbParm.Value;
                }
                parameterCollection.Tables[0].Rows.Add(newRowParameter);

                return parameterCollection;
            }

            return resultsCollection;
        }

        
        /// <summary>
        /// The connection is resolved from the endpoint named in the settings, with any overrides
        /// applied. A failed open marks listDef unavailable. The affected-row count is discarded.
        /// </summary>
        [Obfuscation]
        public static DataSet ExecuteQuery(VersionDateParameters versionDateParameters, SqlQuerySettings settings, string[] args, EndPointDefCollection endPointOverrides, DataElementDefCollection dataElementOverrides, SqlValueListDef listDef, ExecStatInfo stats, int commandTimeout)
        {
            DataSet resultsCollection = new DataSet();
            int modRowCount;

            List<object> outputParams = new List<object>();
            resultsCollection = ExecuteQuery(null, versionDateParameters, settings, args, endPointOverrides, dataElementOverrides, listDef, stats, commandTimeout, out modRowCount, out outputParams);

            if (outputParams.Count > 0)
            {
                DataSet parameterCollection = new DataSet();
                DataTable indParameter = new DataTable();
                foreach (IDbDataParameter dbParm in outputParams)
                {
                    // Same reshaping as in the other overload: the prefix is removed and one row
                    // holds every output parameter value.
                    dbParm.ParameterName = dbParm.ParameterName.Substring(1) ?? "";
                    DataColumn indOutputParam = new DataColumn(dbParm.ParameterName.ToString());
                    indParameter.Columns.Add(indOutputParam);
                }
                parameterCollection.Tables.Add(indParameter);
                DataRow newRowParameter = parameterCollection.Tables[0].NewRow();
                foreach (IDbDataParameter dbParm in outputParams)
                {
                    newRowParameter[dbParm.ParameterName.ToString()] = dbParm.Value;
                }
                parameterCollection.Tables[0].Rows.Add(newRowParameter);

                return parameterCollection;
            }
            
            return resultsCollection;
        }
		
        /// <summary>
        /// Both outs are assigned first, so every exit leaves them set. modRowCount stays -1 unless
        /// an Execute command runs.
        /// </summary>
        private static DataSet ExecuteQuery(AnyDbConnection conn, 
            VersionDateParameters versionDateParameters,
                  SqlQuerySettings settings,
                  string[] args, 
                  EndPointDefCollection endPointOverrides, 
                  DataElementDefCollection dataElementOverrides,
                  SqlValueListDef listDef,
                  ExecStatInfo stats,
                  int commandTimeout,
                  out int modRowCount, out List<object> outputParams)
        {
            modRowCount = -1;
            outputParams = new List<object>();
            // This check runs against the settings as passed in, before the override is applied.
            // ReplaceQueryParams and CreateQueryDbParams check the count again against the
            // settings they actually use.
            if (args.Length != settings.Parameters.Count)
                throw new RuleException("Expected " + settings.Parameters.Count.ToString() + " args but got: " + args.Length.ToString());
			
            TableSettings tableToUse = null;
            DatabaseConnection dbcon = null;
            SqlQuerySettings sqlQueryToUse = null;
            // The rule application is read before the override replaces settings, so endpoint and
            // table lookups use the rule app of the original query.
            RuleApplicationDef ra = settings.ThisRuleApp;
            settings = GetSqlQuerySettingsOverrideIfAny(settings, dataElementOverrides);
            string queryStringToUse = settings.QueryText;

            switch (settings.SqlQuerySource)
            {
                // When the caller supplied a connection, the endpoint is not looked up and dbcon
                // stays null.
                case SqlQuerySource.DatabaseEndPoint:
                    if (conn == null)
                        dbcon = GetDatabaseConnection(ra, settings.DatabaseEndPointName, endPointOverrides);
                    break;
                case SqlQuerySource.InlineTable:
                    // A non-null result means the table was inline and was answered in memory.
                    // Null means a linked table: queryStringToUse now holds the rewritten text,
                    // still containing its "@" parameters, which runs on that table's endpoint.
                    DataSet results = ExecuteInlineOrLinkedTableQuery(versionDateParameters, settings, args, dataElementOverrides, out tableToUse, out sqlQueryToUse, out queryStringToUse);
                    if (results != null)
                        return results;
                    dbcon = GetDatabaseConnection(ra, tableToUse.DatabaseEndPointName, endPointOverrides);
                    break;
                default:
                    throw new RuleException("Unknown SqlQuerySource: " + settings.SqlQuerySource.ToString());
            }
            
			AnyDbConnection connUsing;
			if (conn != null)
			{
                connUsing = conn;
            }
            else
            {
                // A new wrapper is built around the endpoint's connection and transaction. The
                // third argument is the negation of DbConnectionPassedToCtor.
                connUsing = new AnyDbConnection(dbcon.DbConnection, dbcon.DbTransaction,
                    !dbcon.DbConnectionPassedToCtor);
            }

            // The connection is opened only when it is not already open. If opening fails, the
            // value list is flagged unavailable before the error is rethrown, and the open error's
            // inner exception is preferred as the cause.
            if (connUsing.DbConnection.State != ConnectionState.Open)
            {
                try
                {
                    connUsing.DbConnection.Open();
                }
                catch (Exception ex)
                {
                    if (listDef != null)
                        listDef.IsAvailable = false;
                    throw new RuleException("Open Connection failed: " + ex.Message, ex.InnerException ?? ex);
                }
            }

            AnyDbCommand cmd = null;
			DataSet returnSelectDataSet = null;
			try
			{
				cmd = new AnyDbCommand(queryStringToUse, connUsing);
                // The timeout is in seconds, as ADO.NET commands expect.
                cmd.DbCommand.CommandTimeout = commandTimeout;

                // Binding has to come before execution, because for OleDb and Oracle it also
                // rewrites CommandText.
                CreateQueryDbParams(cmd.DbCommand, settings, args);
				switch (settings.CommandType)
				{
					case IxbeLix.Repository.CommandType.Execute:
                        // Output parameter values can be read only after ExecuteNonQuery has
                        // returned, so they are collected here.
                        modRowCount = cmd.DbCommand.ExecuteNonQuery();
                        GetOutParameterValues(cmd, outputParams);
                        break;
                    case IxbeLix.Repository.CommandType.Select:
                    case IxbeLix.Repository.CommandType.SelectValue:
                        {
                            // The parameter values form a "~"-delimited segment of the key. Values
                            // 5 and "abc" give "~5~abc~", so the key becomes
                            // "Query:<text>:~5~abc~:<ReturnDataType>:<connection string>".
                            StringBuilder sb = new StringBuilder();
                            sb.Append("~");
                            foreach(IDataParameter item in cmd.DbCommand.Parameters)
                            {
                                sb.Append(item.Value.ToString());
                                sb.Append("~");
                            }

                            string cacheKey = "Query:" + cmd.DbCommand.CommandText
                                                       + ":" + sb.ToString() + ":" +
                                                       settings.ReturnDataType + ":" +
                                                       cmd.DbCommand.Connection.ConnectionString;
                            
                            // The cache is used only when CacheDuration is positive. On a hit the
                            // cached DataSet is returned at once, and the finally block still
                            // disposes the command and connection.
                            if (settings.CacheDuration > 0)
                            {
                                DataSet tempReturn = _dataCache.GetCachedValue(cacheKey);
                                if (tempReturn != null)
                                    return tempReturn;
                            }

                            returnSelectDataSet = new DataSet();
                            AnyDbDataAdapter da = new AnyDbDataAdapter(cmd);
                            try
                            {
                                // stats times the fill. Any fill error is wrapped with its
                                // message, which the outer catch then wraps again.
                                stats.RecordDuration(() => da.DataAdapter.Fill(returnSelectDataSet));
                            }
                            catch (Exception ex)
                            {
                                throw new RuleException(string.Format("Failed to execute SQL Query. Exception: {0}", ex.Message), ex);
                            }

                            if (settings.CacheDuration > 0)
                                _dataCache.SetCachedValue(cacheKey, returnSelectDataSet, settings.CacheDuration);
                            break;
                        }
                    default:
                        throw new RuleException("Unsupported settings.CommandType: " + settings.CommandType.ToString());
                }
            }
            catch (Exception ex)
            {
                // Every exception from this block is rewrapped, including RuleExceptions raised
                // above. The cause passed on is the caught exception's inner exception.
                throw new RuleException("Execute Query Error: " + ex.Message + " (" + ex.GetType().Name + ")", ex.InnerException);
            }
            finally
            {
                // This runs on every exit, including cache hits and errors.
                if (cmd != null && cmd.DbCommand != null)
                    cmd.DbCommand.Dispose();
                // When a connection was passed in, connUsing is the caller's wrapper, so that
                // wrapper is disposed here as well.
                if (connUsing != null)
                {
                    try
                    {
                        connUsing.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // This exception is thrown from within finally, so it replaces any
                        // exception already propagating.
                        throw new RuleException("Could not Dispose Connection: " + ex.Message + " (" + ex.GetType().Name + ")", ex.InnerException);
                    }
                }
            }
            
            return returnSelectDataSet;
        }

        /// <summary>
        /// Only non-Input parameters are collected, in command order. Every ReturnValue,
        /// InputOutput and Output parameter is read.
        /// </summary>
        private static void GetOutParameterValues(AnyDbCommand cmd, List<object> outputParams)
        {
            // Parameters are visited in collection order. That is the order of the output columns
            // built by the public overloads.
            foreach (IDbDataParameter p in cmd.DbCommand.Parameters)
            {
                if (p.Direction != ParameterDirection.Input)
                {
                    outputParams.Add(p);
                    if (p.Direction == ParameterDirection.ReturnValue)
                        continue;
                    if (p.Direction == ParameterDirection.InputOutput)
                        continue;
                }
            }
        }

        /// <summary>
        /// Sets and returns Size for the DbType. Binary becomes 8000, String 4000, the integer
        /// types 255, Date and DateTime 8 and Boolean 1. The other listed types keep their current
        /// Size. DbTypes that are not listed, such as DateTime2 or DateTimeOffset, throw.
        /// DataTypeToDbType produces only Boolean, Date, DateTime, Int64, Decimal and String, so
        /// Decimal is the only one of those whose Size is kept as is.
        /// </summary>
        private static int GetOutputParameterSize(IDbDataParameter p)
        {
            switch (p.DbType)
            {
                case DbType.Binary:
                    p.Size = 8000;
                    return p.Size;
                case DbType.Boolean:
                    p.Size = 1;
                    return p.Size;
                case DbType.Currency:
                case DbType.Decimal:
                case DbType.Double:
                case DbType.Guid:
                case DbType.Object:
                case DbType.SByte:
                case DbType.Single:
                case DbType.Time:
                case DbType.UInt16:
                case DbType.UInt32:
                case DbType.UInt64:
                case DbType.VarNumeric:
                case DbType.StringFixedLength:
                case DbType.AnsiString: // VarChar
                case DbType.AnsiStringFixedLength: // Char
                case DbType.Xml:
                    return p.Size;
                case DbType.Date:
                case DbType.DateTime:
                    p.Size = 8;
                    return p.Size;
                case DbType.Int16:
                    p.Size = 255;
                    return p.Size;
                case DbType.Int32:
                    p.Size = 255;
                    return p.Size;
                case DbType.Int64:
                    p.Size = 255;
                    return p.Size;
                case DbType.String:
                    p.Size = 4000;
                    return p.Size;
                case DbType.Byte:
                    return p.Size;
                default:
                    throw new RuleException("Invalid '" + p.DbType.ToString() + "' .NET Parameter type.");
            }
        }

        private static TableSettings GetTableSettingsToUse(VersionDateParameters versionDateParameters, RuleApplicationDef ra, string tableName, DataElementDefCollection dataElementOverrides)
        {
            // The name is looked up among the rule app's data elements. Anything that is not a
            // TableDef is treated as not found.
            TableDef tableToUse = ra.DataElements.FindElement(tableName) as TableDef;
            if (tableToUse == null)
                throw new RuleException("Table name '" + tableName + "' not found.");
			
            // An override is keyed by the table's name. A non-TableDef override is an error rather
            // than being ignored.
            DataElementDef overrideDede = dataElementOverrides != null ? dataElementOverrides[tableToUse.Name] : null;
            if (overrideDede != null)
            {
                if (!(overrideDede is TableDef))
                    throw new RuleException("Data Element Override '" + tableToUse.Name + "' is not a TableDef: " + overrideDede.GetType().Name);

                tableToUse = (TableDef)overrideDede;
                // An override that has any entries in Versions is rejected.
                if(tableToUse.TableSettings.Versions.Count > 0)
                    throw new RuleException("Data Element '" + tableToUse.Name + "' overrides with multiple versions not supported.");
            }

            // DataManager chooses the TableSettings version that applies to the effective and
            // creation dates.
            return (TableSettings)DataManager.GetRuleExceptionValueToUse(versionDateParameters.EffectiveDate, versionDateParameters.CreationDate, tableToUse.TableSettings);
        }

        /// <summary>
        /// Returns the override registered under the endpoint's name when there is one. The
        /// override must be a DatabaseConnection. Otherwise this returns the result of Copy() on
        /// the rule app's definition, not the definition itself.
        /// </summary>
        private static DatabaseConnection GetDatabaseConnection(RuleApplicationDef ra, string dbEndpointName, EndPointDefCollection endPointOverrides)
        {
            DatabaseConnection dbEpDef = ra.EndPoints[dbEndpointName] as DatabaseConnection;

            if (dbEpDef == null)
                throw new RuleException("db endpoint not found: " + dbEndpointName);

            EndPointDef epOverride = endPointOverrides[dbEpDef.Name];
            if (epOverride != null)
            {
                if (!(epOverride is DatabaseConnection))
                    throw new RuleException("Endpoint override '" + dbEpDef.Name + "' is not a db connection: " + epOverride.GetType().Name);

                return (DatabaseConnection)epOverride;
            }
            else
            {
                return (DatabaseConnection)dbEpDef.Copy();
            }
        }

        [Obfuscation]
        internal static string ReplaceInLineTableNameIfNeeded(string query, string oldName, string newName)
        {
            List<object> fields;
            string tableName;
            int tableNameStart;
            string whereExpression;
            string orderBy;

            // this can throw RuleException - it means that we couldn't parse the SQL and no renaming will be needed
            try
            {
                ParseInLineTableQueryString(query, out fields, out tableName, out tableNameStart, out whereExpression, out orderBy);
            }
            catch (RuleException)
            {
                return query;
            }
            
            // The comparison is ordinal and case-sensitive. For "SELECT * FROM Rates WHERE a=1",
            // renaming "Rates" to "Fees" gives tableNameStart 14 and the result "SELECT * FROM
            // Fees WHERE a=1".
            if (tableName == oldName)
                return query.Substring(0, tableNameStart) + newName +
                       query.Substring(tableNameStart + oldName.Length);
            return query;
        }

        /// <summary>
        /// Splits an inline query into its parts. Group 1 is the field list, group 2 the table name
        /// with its index, and group 3 the remainder that holds WHERE and ORDER BY. The table's
        /// position is returned so callers can splice in a different name.
        /// </summary>
        private static void ParseInLineTableQueryString(string query, out List<object> fields, out string tableName, out int tableNameStart, out string whereExpression, out string orderBy)
        {
            Match m = _inlineSqlPattern.Match(query);

            if (!m.Success)
                throw new RuleException("Query did not match SELECT ... FROM ... pattern: " + query);

            fields = new List<object>();
            // Each match is one run of characters that are neither whitespace nor commas, so "a, b
            // ,c" yields a, b and c.
            Match rowField = _inlineSqlPatternFieldList.Match(m.Groups[1].Value);

            if (!rowField.Success)
                throw new RuleException("Query did not have at least one field in SELECT ... FROM: " + m.Groups[1].Value);

            while (rowField.Success)
            {
                fields.Add(rowField.Groups[1].Value);
                rowField = rowField.NextMatch();
            }

            tableName = m.Groups[2].Value;
            tableNameStart = m.Groups[2].Index;
            // "true" is the default filter, a DataTable expression that keeps every row.
            whereExpression = "true";

            Match wherePatternClause = _inlineSqlPatternWhere.Match(m.Groups[3].Value);
            if (wherePatternClause.Success)
            {
                Match orderByMatch = _inlineSqlPatternOrderBy.Match(wherePatternClause.Groups[2].Value);
                if (orderByMatch.Success)
                {
                    // ORDER BY is cut off the WHERE text. From "Age > 30 ORDER BY Name" the ORDER
                    // BY match begins at the space at index 8, which leaves "Age > 30".
                    whereExpression = wherePatternClause.Groups[2].Value.Substring(0, orderByMatch.Index);
                }
                else
                {
                    whereExpression = wherePatternClause.Groups[2].Value;
                }

                // Line breaks become spaces before the text is passed to DataTable.Select as an
                // expression.
                whereExpression = whereExpression.Replace("\r", " ").Replace("\n", " ");
            }
            
            orderBy = null;

            // Searched in the whole remainder, so ORDER BY is found whether or not a WHERE is
            // present. From "ORDER BY Name" the sort is "Name".
            Match orderByPatternClause = _inlineSqlPatternOrderBy.Match(m.Groups[3].Value);
            if (orderByPatternClause.Success)
                orderBy = orderByPatternClause.Groups[2].Value.Replace("\r", " ").Replace("\n", " ");
        }

        [Obfuscation]
        internal static DataSet ExecuteInlineOrLinkedTableQuery(VersionDateParameters versionDateParameters, SqlQuerySettings settings, string[] args, DataElementDefCollection dataElementOverrides, 
            out TableSettings tableToUse, out SqlQuerySettings sqlQueryToUse, out string queryString)
        {
            DataSet results = new DataSet();
            queryString = null;
            tableToUse = null;
            sqlQueryToUse = null;

            // The override is resolved here as well, so the query text and parameters come from
            // the override's settings.
            sqlQueryToUse = GetSqlQuerySettingsOverrideIfAny(settings, dataElementOverrides);

            // Argument values are written into the text as literals before parsing, because
            // DataTable.Select cannot bind parameters.
            string dbQueryToUse = ReplaceQueryParams(sqlQueryToUse, sqlQueryToUse.QueryText, args);

            List<object> fields;
            string tableName;
            int tableNameStart;
            string whereExpression;
            string orderBy;

            ParseInLineTableQueryString(dbQueryToUse, out fields, out tableName, out tableNameStart, out whereExpression, out orderBy);

            tableToUse = GetTableSettingsToUse(versionDateParameters, settings.ThisRuleApp, tableName, dataElementOverrides);

            if (tableToUse.TableSourceType == TableSourceType.LinkedTable)
            {
                // For a linked table the unsubstituted query text is used, with the table name
                // replaced by SourceTableName. Returning null tells the core to run that text on
                // the table's endpoint, with parameters bound there.
                queryString = sqlQueryToUse.QueryText.Substring(0, tableNameStart) + tableToUse.SourceTableName +
                              sqlQueryToUse.QueryText.Substring(tableNameStart + tableName.Length);
                return null;
            }

            // Build a DataSet to represent the result of the in line sql query
            DataSet inlineSqlDS = tableToUse.InlineDataSet;
			
            DataRow[] drs;
            // Only the first table of the inline DataSet is queried. The sort is passed only when
            // ORDER BY was present.
            if (orderBy == null)
                drs = inlineSqlDS.Tables[0].Select(whereExpression);
            else
                drs = inlineSqlDS.Tables[0].Select(whereExpression, orderBy);

            // Clone copies the schema only. The selected rows are copied in below, after the
            // unused columns are dropped.
            results = inlineSqlDS.Clone();

            // * case
            if (fields.Count == 1 &&
                fields[0].ToString() == "*")
            {
                // A lone "*" is replaced by every column name in the inline table's order.
                fields.Clear();

                foreach (DataColumn dc in results.Tables[0].Columns)
                {
                    fields.Add(dc.ColumnName);
                }
            }

            // Remove columns in the original that will not be used in the results
            for (int curCol = results.Tables[0].Columns.Count - 1; curCol >= 0; curCol--)
            {
                bool remove = true;
                foreach (object o in fields)
                {
                    if (((string)o).ToLower() == results.Tables[0].Columns[curCol].ColumnName.ToLower())
                    {
                        remove = false;
                        break;
                    }
                }

                if (remove)
                    results.Tables[0].Columns.RemoveAt(curCol);
            }

            foreach (DataRow dr in drs)
            {
                DataRow newRow = results.Tables[0].NewRow();

                foreach (string field in fields)
                {
                    // A field with no matching column throws only while a row is copied. When the
                    // WHERE selects no rows, an unknown field raises no error.
                    if (results.Tables[0].Columns.Contains(field) == false)
                        throw new RuleException("Column not found: " + field);
                    
                    if (inlineSqlDS.Tables[0].Columns.Contains(field) == false)
                        throw new RuleException("Column not found: " + field);

                    newRow[field] = dr[field];
                }
                results.Tables[0].Rows.Add(newRow);
            }

            return results;
        }

        /// <summary>
        /// The override is keyed by the parent element's name. An override that is not a
        /// SqlQueryDef is ignored and the original settings are returned.
        /// </summary>
        private static SqlQuerySettings GetSqlQuerySettingsOverrideIfAny(SqlQuerySettings settings, DataElementDefCollection dataElementOverrides)
        {
            if (dataElementOverrides != null && dataElementOverrides.Count > 0 && settings.Parent != null)
            {
                DataElementDef overrideDede = dataElementOverrides[settings.Parent.Name];
                if (overrideDede != null)
                {
                    SqlQueryDef sqlQE = overrideDede as SqlQueryDef;
                    if (sqlQE != null)
                    {
                        settings = sqlQE.SqlQuerySettings;
                    }
                }
            }
            return settings;
        }

        private static string ReplaceQueryParams(SqlQuerySettings settings, string queryStringToUse, string[] args)
        {
            // Param names must match
            if (settings.Parameters.Count != args.Length)
                throw new RuleException("Query argument counts do not match.  Expecting " + settings.Parameters.Count.ToString() + " and got " + args.Length.ToString());

            string dbQueryToUse = queryStringToUse;

            // Parameters are replaced in settings order. An Integer "@age" with "30" turns "Age >
            // @age" into "Age > 30", and a String "O'Neil" becomes 'O''Neil'.
            for (int curInd = 0; curInd < settings.Parameters.Count; curInd++)
            {
                SqlQueryParmDef param = settings.Parameters[curInd];
                string dbLiteral = GetDBLiteral(param.DataType, args[curInd]);
                dbQueryToUse = ReplaceVarInstancesOnly(dbQueryToUse, param.Name, dbLiteral);
            }
            return dbQueryToUse;
        }

        private static void CreateQueryDbParams(IDbCommand cmd, SqlQuerySettings settings, string[] args)
        {
            // Param names must match
            if (settings.Parameters.Count != args.Length)
                throw new RuleException("Query argument counts do not match.  Expecting " + settings.Parameters.Count.ToString() + " and got " + args.Length.ToString());
			
            // The provider is detected by the connection's type name, not by its type.
            if (cmd.Connection.GetType().Name == "OleDbConnection")
            {
                //Positional params
                foreach (Match match in _queryParamPattern.Matches(cmd.CommandText))
                {
                    cmd.Parameters.Add(GetPositonalParam(cmd, match.Value, settings, args));
                }
                // GetPositonalParam does not size its parameters, so output sizes are set here,
                // after every parameter exists.
                foreach (IDbDataParameter p in cmd.Parameters)
                {
                    if (p.Direction != ParameterDirection.Input)
                        p.Size = GetOutputParameterSize(p);
                }
                // The text is rewritten only after the "@" names have been matched to parameters,
                // so "a=@id" becomes "a=?".
                cmd.CommandText = ReplaceNamedParamsWithPositional(cmd.CommandText);
            }
            else if (cmd.Connection.GetType().Name == "OracleConnection")
            {
                // The text and the parameter names both switch from "@" to ":" so that they match
                // each other.
                cmd.CommandText = ReplaceNamedParamsWithOracle(cmd.CommandText);
                for (int curInd = 0; curInd < settings.Parameters.Count; curInd++)
                {
                    SqlQueryParmDef param = settings.Parameters[curInd];
                    AddAppropriateDbParam(cmd, param, args[curInd]);
                }
            }
            else
            {
                // Other providers bind by name, one parameter per setting, using each setting's
                // own name.
                for (int curInd = 0; curInd < settings.Parameters.Count; curInd++)
                {
                    SqlQueryParmDef param = settings.Parameters[curInd];
                    AddAppropriateDbParam(cmd, param, args[curInd]);
                }
            }
        }

        private static string ReplaceNamedParamsWithOracle(string sql)
        {
            foreach (Match match in _queryParamPattern.Matches(sql))
                sql = sql.Substring(0, match.Index) + ":" + sql.Substring(match.Index + 1);
            return sql;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string ReplaceNamedParamsWithPositional(string sql)
        {
            // Each "@name" token becomes "?": "x=@id and y=@code" gives "x=? and y=?".
            return _queryParamPattern.Replace(sql, "?");
        }

        private static void AddAppropriateDbParam(IDbCommand cmd, SqlQueryParmDef parm, string arg)
        {
            IDbDataParameter dbParm = cmd.CreateParameter();

            // Check if it is the Oracle
            if (cmd.Connection.GetType().Name == "OracleConnection")
            {
                // Drops the first character of the configured name and puts ":" in its place, so
                // "@id" becomes ":id".
                dbParm.ParameterName = ":" + parm.Name.Substring(1); //get back the param name without the special char.
            }
            else
            {
                dbParm.ParameterName = parm.Name;
            }
            // The direction is parsed from the setting's enum name without regard to case.
            dbParm.Direction = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), parm.SQLQueryParameterDirection.ToString(), true);
            dbParm.DbType = DataTypeToDbType(parm.DataType);
            // The size is set only for parameters whose direction is not Input.
            if (dbParm.Direction != ParameterDirection.Input)
                dbParm.Size = GetOutputParameterSize(dbParm);

            if (arg == null)
            {
                dbParm.Value = StringToDbTypeValue(dbParm.DbType, arg);
            }
            else
            {
                // The marker string, in any case, and a null argument both produce DBNull.
                if (arg.ToString().ToLower() == "**nulloutputparamexpression**")
                    dbParm.Value = StringToDbTypeValue(dbParm.DbType, null);
                else
                    dbParm.Value = StringToDbTypeValue(dbParm.DbType, arg);
            }
            cmd.Parameters.Add(dbParm);
        }

        private static IDataParameter GetPositonalParam(IDbCommand cmd, string paramName, SqlQuerySettings settings, string[] args)
        {
            for (int curInd = 0; curInd < settings.Parameters.Count; curInd++)
            {
                SqlQueryParmDef param = settings.Parameters[curInd];
                // The match is ordinal. Because _queryParamPattern ignores case, "@ID" in the text
                // and "@id" in the settings do not match, and this throws.
                if (paramName == param.Name)
                {
                    IDataParameter dbParm = cmd.CreateParameter();
                    dbParm.ParameterName = paramName;
                    dbParm.DbType = DataTypeToDbType(param.DataType);
                    dbParm.Direction = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), param.SQLQueryParameterDirection.ToString(), true);
                    if (args[curInd] == null)
                    {
                        dbParm.Value = StringToDbTypeValue(dbParm.DbType, args[curInd]);
                    }
                    else
                    {
                        if (args[curInd].ToString().ToLower() == "**nulloutputparamexpression**")
                            dbParm.Value = StringToDbTypeValue(dbParm.DbType, null);
                        else
                            dbParm.Value = StringToDbTypeValue(dbParm.DbType, args[curInd]);
                    }
                    return dbParm;
                }
            }
            throw new RuleException("Param name '" + paramName + "' not found");
        }

        /// <summary>
        /// A single process-wide cache is shared by every query, which is why the cache key
        /// includes the connection string.
        /// </summary>
        private static readonly DataCache _dataCache = DataCache.Instance;

        /// <summary>
        /// Group 1 is the field list, group 2 the table name and group 3 the rest. Singleline lets
        /// the groups run across line breaks.
        /// </summary>
        private static Regex _inlineSqlPattern = new Regex(@"^\s*SELECT\s+(.*)\s+FROM\s+([^\s]+)\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static Regex _inlineSqlPatternWhere = new Regex(@"\s*(WHERE)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static Regex _inlineSqlPatternOrderBy = new Regex(@"\s*(ORDER\s+BY)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Each match is one field token with an optional trailing comma. Spaces also separate
        /// tokens, so "a b" yields two fields.
        /// </summary>
        private static Regex _inlineSqlPatternFieldList = new Regex(@"\s*([^\s,]+)\s*,{0,1}", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static Regex _queryParamPattern = new Regex(@"@\b[a-z][a-z0-9_]+\b", RegexOptions.IgnoreCase);
 
        /// <summary>
        /// Integer maps to Int64 and Number to Decimal. These six DbTypes are the only ones
        /// StringToDbTypeValue accepts.
        /// </summary>
        private static DbType DataTypeToDbType(DataType type)
        {
            switch (type)
            {
                case DataType.Boolean:
                    return DbType.Boolean;
                case DataType.Date:
                    return DbType.Date;
                case DataType.DateTime:
                    return DbType.DateTime;
                case DataType.Integer:
                    return DbType.Int64;
                case DataType.Number:
                    return DbType.Decimal;
                case DataType.String:
                    return DbType.String;
                default:
                    throw new RuleException("Unsupported datatype: " + type.ToString());
            }
        }

        private static object StringToDbTypeValue(DbType dbType, string arg)
        {
            // A null argument becomes DBNull for every type, so no conversion is attempted.
            if (arg == null)
                return DBNull.Value;
			
            switch (dbType)
            {
                case DbType.Boolean:
                    // Convert uses the current culture here, unlike ToNumericLiteral. Date drops
                    // the time part and DateTime keeps it.
                    return Convert.ToBoolean(arg);
                case DbType.Date:
                    return Convert.ToDateTime(arg).Date;
                case DbType.DateTime:
                    return Convert.ToDateTime(arg);
                case DbType.Int64:
                    return Convert.ToInt64(arg);
                case DbType.Decimal:
                    return Convert.ToDecimal(arg);
                case DbType.String:
                    return arg;
                default:
                    throw new RuleException("Unsupported DbType: " + dbType.ToString());
            }
        }

        private static string ReplaceVarInstancesOnly(string origString, string find, string replaceWith)
        {
            // This matches find, in any case, only where it is not touching another letter, digit or
            // underscore. In "x=@id and y=@idx", only the first "@id" is replaced.
            Regex wrdExpressionToFind = new Regex(@"([^a-z0-9_]|^)(" + find + @")([^a-z0-9_]|$)", RegexOptions.IgnoreCase);
            StringBuilder sb = new StringBuilder();
            Match m = wrdExpressionToFind.Match(origString);
            int appendEnd = 0;
            while (m.Success)
            {
                // m.Index points at the preceding character captured in group 1, so that group's
                // length is added. In "x=@id and", the match starts at 1 with "=", which gives
                // index 2. "x=" is appended, then the replacement, and appendEnd moves to 5.
                int index = m.Index + m.Result("$1").Length;
                sb.Append(origString.Substring(appendEnd, index - appendEnd));
                sb.Append(replaceWith);
                appendEnd = (index + find.Length);
                m = m.NextMatch();
            }

            // Appends whatever text follows the last replaced name.
            if (appendEnd < origString.Length)
                sb.Append(origString.Substring(appendEnd));

            return sb.ToString();
        }

        internal static string GetDBLiteral(DataType dataType, string arg)
        {
            // An empty argument is treated like null, so both take the defaults below.
            if (string.IsNullOrEmpty(arg))
                arg = null;

            switch (dataType)
            {
                case DataType.Boolean:
                    // Missing values become "0". "1" and "0" pass through, and other text goes
                    // through Convert.ToBoolean, so "True" gives "1".
                    if (arg == null)
                        return "0";
                    else if (arg == "1" || arg == "0")
                        return arg;
                    else
                        return (Convert.ToBoolean(arg) == false ? "0" : "1");
                case DataType.Integer:
                case DataType.Number:
                    if (arg == null)
                        return "0";
                    else
                        return ToNumericLiteral(arg);
                case DataType.Date:
                case DataType.DateTime:
                    // A missing date becomes a fixed quoted default. Otherwise the text is quoted
                    // as given, with embedded quotes doubled.
                    if (arg == null)
                        return "'1900-01-01'";
                    else
                        return "'" + arg.Replace("'", "''") + "'";
                case DataType.String:
                    // A missing string becomes '', an empty SQL string. Single quotes are doubled
                    // so the value stays a single literal.
                    if (arg == null)
                        return "''";
                    else
                        return "'" + arg.Replace("'", "''") + "'";
                default:
                    throw new RuleException("Unsupported datatype: " + dataType.ToString());
            }
        }

        private static string ToNumericLiteral(string arg)
        {
            decimal value;
            // Invariant parsing allows a sign, a decimal point and an exponent, but not thousands
            // separators. " 1.50 " gives "1.50", which keeps its scale, and "1e3" gives "1000".
            // Text that does not parse throws.
            if (!decimal.TryParse(arg.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new RuleException("Invalid numeric value: " + arg);
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Creates a text command from the wrapped connection and keeps both the command and that
    /// wrapper. The ExecuteSqlQuery core disposes the command itself.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AnyDbCommand
    {
        private AnyDbConnection _anyDbConnection;
        private IDbCommand _dbCommand;
        private string _textQuery;

        public AnyDbCommand(string textQuery, AnyDbConnection anyDbConnection)
        {
            _anyDbConnection = anyDbConnection;
            _textQuery = textQuery;
            _dbCommand = anyDbConnection.DbConnection.CreateCommand();
            _dbCommand.CommandType = System.Data.CommandType.Text;
            _dbCommand.CommandText = _textQuery;
        }

        public AnyDbConnection AnyDbConnection
        {
            get { return _anyDbConnection; }
        }

        public IDbCommand DbCommand
        {
            get { return _dbCommand; }
        }
    }
}
