/*
 * A SQL query info that is also tied to a source table info.
 */
using IxbeLix.Repository.EndPoints;
using System.ComponentModel.DataAnnotations;
using IxbeLix;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ITableSqlQueryInfo : ISqlQueryInfo
    {
      ITableInfo SourceTableInfo { get; }

    }
}
#pragma warning restore 1591
