/*
 * Read-only view that fields and parameters can share, hidden from IntelliSense, exposing name,
 * activity, data type, entity type name, default-value presence and owning rule application.
 */
namespace IxbeLix.Repository
{
	using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IFieldOrParameterDef
	{
		string Name { get; }
		bool IsActive { get; }
		StateLocation StateLocation { get; }
		bool CustomXmlNameIsAttribute { get; }
		DataType DataType { get; }
		bool HasDefaultValue { get; }
		bool IsAnEntityDataType { get; }
		string DataTypeEntityName { get; }
		string AuthoringElementPath { get; }
		RuleApplicationDef ThisRuleApp { get; }
		FieldDefType FieldDefType { get; }

		/// <summary>
		/// Child fields come back as a general definition collection, not a field collection.
		/// </summary>
		RuleRepositoryDefCollection Fields { get; }
		bool IsCollection { get; }
	}
}
