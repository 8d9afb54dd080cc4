/*
 * Lists database provider kinds, hidden from IntelliSense by EditorBrowsableState.Never.
 */
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Data;
using System.ComponentModel;

namespace IxbeLix.Repository.Data
{
	[EditorBrowsable(EditorBrowsableState.Never)]
					public enum AnyDbType
	{
		OleDb,
		SqlClient,
		OracleClient,
		OracleODPClient,
		Other
	}
}
