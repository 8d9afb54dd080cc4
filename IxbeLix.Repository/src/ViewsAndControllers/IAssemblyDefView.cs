/*
 * View contract for an assembly definition: settable assembly name, activation, import date-time
 * type, class infos and serializer name. It also has the security, active, category, attribute and
 * comment members that the other views here share. SetErrorMessage takes the AssemblyDef model and
 * an array of messages.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace IxbeLix.Repository.ViewsAndControllers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IAssemblyDefView : INamedGuid
	{
		string AssemblyName { get; set; }
		bool SchemaIsActivated { get; set; }
		DataType DefaultImportDateTimeDataType { get; set; }

		EntityDefsInfo LastImportInfo { get; set; }
		EndPoints.AssemblyDef.ClassInfoCollection ClassInfos { get; set; }

		string SerializerFullName { get; set; }

		SecurityPermissionCollection SecurityPermissions { get; set; }
		bool IsActive { get; set; }
		StringCollection AssignedCategories { get; set; }
		RuleRepositoryDefBase.DefMetadataCollectionCollection Attributes { get; set; }
		string Comments { get; set; }

		void SetErrorMessage(EndPoints.AssemblyDef model, string[] errorMsgsList);
	}
}
