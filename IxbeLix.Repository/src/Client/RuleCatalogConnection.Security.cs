using System.Management;
using System.Security.Principal;
using System.ServiceModel;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.UDFs;
using IxbeLix.Security;
using IxbeLix.Common.Logging;

namespace IxbeLix.Repository.Client {
	/// <summary>
	/// Represents a connection to a RuleCatalog.
	/// </summary>
	public partial class RuleCatalogConnection : IRuleCatalogConnection {
		
		/// <summary>
		/// Gets the RuleCatalog's database schema version. This version denotes the version of the database schema. When the IxbeLix software is
		/// upgrade, this object model version may tell you what level of upgrade is necessary for the database on disk. Currently, this
		/// value is 17.
		/// </summary>
		public const decimal DbSchemaVersion = 17;
	}
}
