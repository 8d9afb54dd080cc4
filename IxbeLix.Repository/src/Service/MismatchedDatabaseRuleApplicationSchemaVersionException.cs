using System;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// This exception is raised when the irCatalog Repository Service detects that the core irCatalog
	/// database doesn't match the version that it is supposed to support. iRCatalog Manager
	/// can be used to upgrade the line of business irCatalog database to match the columns.
	/// </summary>
	[Serializable]
	public class MismatchedDatabaseRuleApplicationSchemaVersionException : RepositoryServiceException
	{
		/// <summary>
		/// State keys shared by the constructor and the version properties. Both sides must use the
		/// same names.
		/// </summary>
		private const string _dbVersionName = "__DBRuleAppSchemaVersion";
		private const string _serviceVersionName = "__ServiceRuleAppSchemaVersion";

		#region - Constructors -

		/// <summary>
		/// Raise this only when the two versions differ. Equal versions throw a RuleException
		/// instead, before State is filled.
		/// </summary>
		internal MismatchedDatabaseRuleApplicationSchemaVersionException(int dbVersion, int serviceVersion)
			: base(GetMismatchMessage(dbVersion, serviceVersion))
		{
			if (dbVersion == serviceVersion)
			{
				throw new RuleException(
					string.Format("{0} raised, but both database and service schema versions are '{1}'.", GetType().Name, dbVersion));
				
			}
			State[_dbVersionName] = dbVersion.ToString();
			State[_serviceVersionName] = serviceVersion.ToString();
		}

		#endregion

		#region - Properties -

		public int DatabaseRuleApplicationSchemaVersion
		{
			get { return Convert.ToInt32(State[_dbVersionName]); }
		}

		public int ServiceRuleApplicationSchemaVersion
		{
			get { return Convert.ToInt32(State[_serviceVersionName]); }
		}

		#endregion

		#region - Constructors - Protected -

		protected MismatchedDatabaseRuleApplicationSchemaVersionException(string message, Exception inner)
			: base(message, inner)
		{
		}

		#endregion

		private static string GetMismatchMessage(int dbVersion, int serviceVersion)
		{
			// Database version greater than or equal to the service version means the client
			// install is too old. Otherwise the database needs upgrading. Equal values never reach
			// this point through the internal constructor.
			return dbVersion >= serviceVersion
				? $"The current installed version of irCatalog is older than the version of the catalog database.\r\nIn order to connect to this catalog, you must upgrade IxbeLix to match the version of the catalog database."
				: $"The current installed version of irCatalog is newer than the version of the catalog database.\r\nPlease use irCatalog Manager to upgrade the catalog database.";
		}
	}
}
