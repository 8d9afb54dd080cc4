/*
 * A read-only view of a variable: its name, Guid, data type, entity type name, business-language
 * inclusion, parent and owning rule app. It also has an event raised when its data type changes.
 */
namespace IxbeLix.Repository.RuleElements
{
    /// <summary>
    /// An interface defining a variable definition.
    /// </summary>
    public interface IVariableDef
    {
        string Name { get; }

        System.Guid Guid { get; }

        DataType DataType { get;}

        string DataTypeEntityName { get; }

        bool IsAnEntityDataType { get; }

        bool IncludeInBusinessLanguage { get;}

        event RuleRepositoryDefDataTypeChangedHandler DataTypeChanged;

        RuleApplicationDef GetRuleApp();

        RuleRepositoryDefBase Parent { get; }
    }
}
