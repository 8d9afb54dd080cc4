/*
 * View contract for a database connection: connection string, entity defs info and a
 * schema-defining flag, plus the shared security, active, category, attribute and comment members.
 * SetErrorMessage takes the DatabaseConnection model and an array of messages.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace IxbeLix.Repository.ViewsAndControllers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDatabaseConnectionView : INamedGuid
	{
		string ConnectionString { get; set; }

		EntityDefsInfo EntityDefsInfo { get; set; }
		bool IsSchemaDefining { get; set; }

		SecurityPermissionCollection SecurityPermissions { get; set; }
		bool IsActive { get; set; }
		StringCollection AssignedCategories { get; set; }
		RuleRepositoryDefBase.DefMetadataCollectionCollection Attributes { get; set; }
		string Comments { get; set; }

		void SetErrorMessage(EndPoints.DatabaseConnection model, string[] errorMsgsList);
	}
}
