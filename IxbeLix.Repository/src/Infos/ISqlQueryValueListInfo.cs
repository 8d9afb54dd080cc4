/*
 * A value list drawn from a SQL query info. It names the result columns that supply the value and
 * the display name, and has its own parameter collection.
 */
using IxbeLix.Repository.EndPoints;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISqlQueryValueListInfo : IValueListInfo
    {
      string ValueColumnName { get; }
      string DisplayNameColumnName { get; }
      ISqlQueryInfo SourceQuery { get; }
      ISqlQueryValueListInfoParametersCollection Parameters { get; }
      bool Parameters_HasMembers { get; }

    }
}
#pragma warning restore 1591
