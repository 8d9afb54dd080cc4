/*
 * Base contract for data sources, a source def info and a name; the version, connection and query
 * infos here extend it.
 */
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using System.Data.OleDb;
using IxbeLix.Repository.Data;
using IxbeLix.Repository.Exceptions;
using System.Data.SqlClient;
using System.Data.Common;

namespace IxbeLix.Repository.Infos
{
    internal interface IDataInfo : IInfo
    {
        ISourceDefInfo SourceDefInfo { get; }
        string Name { get; }
    }
}
