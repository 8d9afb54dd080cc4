/*
 * View contract for an XML schema definition: switches for activation, embedded XSD use and XSD
 * validation, entity defs info and the last imported file name. It adds the shared security,
 * active, category, attribute and comment members, and SetErrorMessage takes the XmlSchemaDef
 * model with an array of messages.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace IxbeLix.Repository.ViewsAndControllers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IXmlSchemaDefView : INamedGuid
	{
		bool SchemaIsActivated { get; set; }
		bool UseEmbeddedXsd { get; set; }
		bool EnableXsdValidation { get; set; }


		EntityDefsInfo EntityDefsInfo { get; set; }

		string LastImportedFileName { get; set; }

		SecurityPermissionCollection SecurityPermissions { get; set; }
		bool IsActive { get; set; }
		StringCollection AssignedCategories { get; set; }
		RuleRepositoryDefBase.DefMetadataCollectionCollection Attributes { get; set; }
		string Comments { get; set; }

		void SetErrorMessage(EndPoints.XmlSchemaDef model, string[] errorMsgsList);
	}
}
