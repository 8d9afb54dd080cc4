/*
 * Versioned data taken from a named database table through a given connection.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Data;

namespace IxbeLix.Repository.Infos
{
    internal interface IDatabaseTableVersionInfo : IDataVersionInfo, IDataInfo, IInfo
    {
        string SourceTableName { get; }
        IDatabaseConnectionInfo Connection { get; }
    }
}
