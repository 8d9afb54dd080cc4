/*
 * Internal provider enum whose members match AnyDbType in name and order, so a cast between the
 * two keeps the same member. It is paired with a connection contract: provider, connection string,
 * schema activation and connection type name.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Data;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
	internal enum DatabaseConnectionProviderType
	{
		OleDb,
		SqlClient,
		OracleClient,
		OracleODPClient,
		Other
	}
	
	internal interface IDatabaseConnectionInfo : IDataInfo, IInfo
	{
		DatabaseConnectionProviderType ProviderType { get; }
		string ConnectionString { get; }
		bool SchemaIsActivated { get; }
		string DbConnectionTypeName { get; }
	}
}
