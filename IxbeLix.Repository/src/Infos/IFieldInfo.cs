
/*
 * Describes a field that is at once value, info and executable. It carries calculation and
 * default-value sources with their evals, system-field markers, state access flags, a context
 * container, collection-added logic, XML settings and shape flags.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IFieldInfo : IValueInfo, IInfo, Info, IExecutableInfo
    {
        string CalculationSourceExpression { get; }

        bool HasDefaultValue { get; }

        string DefaultValueContainerLiteral { get; }

        IEvalInfo DefaultValueEvalInfo { get; }

        SystemFieldType SystemFieldType { get; }

        /// <summary>
        /// Refers to another IFieldInfo; whether one is present is also reported through
        /// HasIsInvalidFieldInfo.
        /// </summary>
        IFieldInfo IsInvalidFieldInfo { get; }

        bool HasAuthoredReadOnlyFlag { get; }

        bool DisplayDuringTesting { get; }

        bool HasIsInvalidFieldInfo { get; }

        bool IsImplicitNameResolutionContext { get; }

        IEvalInfo CalculationEvalInfo { get; }

        bool OnlyCalculateJustInTime { get; }

        IFieldInfo ValueListFieldInfo { get; }

        /// <summary>
        /// Read-only and write-only are two separate flags rather than one enum, so the type allows
        /// any combination of them.
        /// </summary>
        bool StateValueIsReadOnly { get; }

        bool StateValueIsWriteOnly { get; }

        IContextContainerInfo ContextContainerInfo { get; }

        IFieldInfoOnCollectionMemberAddedCollection OnCollectionMemberAdded { get; }

        bool OnCollectionMemberAdded_HasMembers { get; }

        bool AutoCascadeParentContext { get; }

        string XmlName { get; }

        string XmlNamespace { get; }

        bool XmlIsAttribute { get; }

        bool XmlIndentCollectionMembers { get; }

        bool FieldConstraints_HasMembers { get; }

        bool IsSystemField { get; }

        string DisplayName { get; }

        bool IsDecisionInput { get; }

        bool IsDecisionOutput { get; }

        /// <summary>
        /// Complex, entity, collection and primitive shapes are separate flags, each read on its
        /// own.
        /// </summary>
        bool IsComplexField { get; }

        bool IsComplexCollection { get; }

        bool IsEntityField { get; }

        bool IsEntityCollection { get; }

        bool IsPrimitive { get; }

        bool XmlIsSimpleContentValue { get; }
    }
}
