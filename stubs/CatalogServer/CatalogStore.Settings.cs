// Stand-in for the rule catalog server (see README): the catalog's settings (its configuration
// parameters) and the status of its last rule application schema upgrade.
using System.Collections.Generic;
using IxbeLix.Repository;
using IxbeLix.Repository.Client;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogStore
	{
		public const string CatalogNameParam = "CatalogName";
		public const string DbSchemaVersionParam = "DbSchemaVersion";
		public const string RuleAppSchemaVersionParam = "RuleAppSchemaVersion";

		/// <summary>
		/// The configuration parameters by name: the catalog's name, its database schema version and
		/// the rule application schema version its rule applications are stored in.
		/// </summary>
		public readonly Dictionary<string, string> ConfigParams = new Dictionary<string, string>
		{
			{ CatalogNameParam, "IxbeLix stand-in catalog" },
			{ DbSchemaVersionParam, ((int)RuleCatalogConnection.DbSchemaVersion).ToString() },
			{ RuleAppSchemaVersionParam, RuleApplicationDef.CurrentFeatureVersion.ToString() }
		};

		/// <summary>
		/// The last upgrade's passes and steps; all nought before the first.
		/// </summary>
		public UpgradeStatus UpgradeStatus = new UpgradeStatus();
	}
}
