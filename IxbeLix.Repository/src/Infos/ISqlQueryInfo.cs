/*
 * A SQL query data info. It holds the query text and its parameters, a cache timeout, a runtime
 * handler Guid, and a SqlQueryCommandType that chooses between a single value, rows or execute.
 */
using System;
using IxbeLix.Repository.EndPoints;
using System.Data;
using System.Data.SqlClient;
using IxbeLix;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISqlQueryInfo : IDataInfo
    {
      int CacheTimeout { get; }
      Guid RuntimeDataHandlerId { get; }
      string QueryText { get; }
      ISqlQueryInfoParametersCollection Parameters { get; }
      bool Parameters_HasMembers { get; }
      SqlQueryCommandType CommandType { get; }

    }
}
#pragma warning restore 1591
