/*
 * SQL query data source tied to a database connection, which it exposes as the Connection info.
 */
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using System.Data.OleDb;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Exceptions;
using IxbeLix.Repository.Data;

namespace IxbeLix.Repository.Infos
{
    internal interface IDatabaseSqlQueryInfo : ISqlQueryInfo, IDataInfo, IInfo
    {
        IDatabaseConnectionInfo Connection { get; }
    }
}
