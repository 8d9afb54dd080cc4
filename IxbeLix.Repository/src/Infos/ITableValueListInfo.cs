/*
 * A value list drawn from a table info, naming the value and display name columns like the SQL
 * query value list does.
 */
using IxbeLix.Repository.EndPoints;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ITableValueListInfo : IValueListInfo
    {
      string ValueColumnName { get; }
      string DisplayNameColumnName { get; }
      ITableInfo SourceTable { get; }

    }
}
#pragma warning restore 1591
