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
	}
}
