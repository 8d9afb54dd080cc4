using System;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// This exception is raised when the irCatalog Repository Service detects that either
	/// the Rule Application XML String sent to the client or the Rule Application XML String
	/// sent to the irCatalog database doesn't match the version that it is supposed to support.
	/// iRCatalog Manager can be used to upgrade the line of business irCatalog database to
	/// match the Repository Service.
	/// </summary>	
	[Serializable]
	public class MismatchedRuleApplicationFeatureVersionException : RepositoryServiceException
	{
		#region - Constructors -
		/// <summary>
		/// The message puts the client version first and the server version second, matching
		/// ErrorMesage. The same values are kept in State for ClientVersion and ServerVersion.
		/// </summary>
		internal MismatchedRuleApplicationFeatureVersionException(int clientVersion, int serverVersion)
			: base(string.Format(ErrorMesage, clientVersion, serverVersion))
		{
			State["__client"] = clientVersion.ToString();
			State["__server"] = serverVersion.ToString();
		}

		protected MismatchedRuleApplicationFeatureVersionException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected MismatchedRuleApplicationFeatureVersionException(string message, Exception innerException, int clientVersion, int serverVersion)
			: base(message, innerException)
		{
			State["__client"] = clientVersion.ToString();
			State["__server"] = serverVersion.ToString();
		}
		#endregion

		#region - Properties - (Public) -

		public int ClientVersion
		{
			// Throws if State has no "__client" key, as with the two-argument protected
			// constructor.
			get { return int.Parse(State["__client"]); }
		}

		public int ServerVersion
		{
			get { return int.Parse(State["__server"]); }
		}

		private const string ErrorMesage = "irCatalog connection refused. Incompatible Rule Application schema version between the client, '{0}', and server, '{1}'.";
		#endregion
	}
}
