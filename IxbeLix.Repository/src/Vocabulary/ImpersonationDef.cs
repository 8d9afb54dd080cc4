/*
 * Abstract base for impersonation definitions. It registers the concrete subtypes for XML
 * serialization and defines the kind and rule function data type that CompareTo matches on.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Lexicon;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlInclude(typeof(DataTypeImpersonationDef))]
    [XmlInclude(typeof(EntityImpersonationDef))]
    [XmlInclude(typeof(CategoryImpersonationDef))]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public abstract class ImpersonationDef : RuleRepositoryDefBase
    {
        public abstract ImpersonationDefType ImpersonationDefType { get; }
        internal abstract RuleFunctionDataType RuleFunctionDataType { get; }
        internal bool CompareTo(ImpersonationDef otherDef)
        {
            // Only kind and function data type are compared. For example, two entity
            // impersonations naming different entities still match, because both are Entity and
            // both report Field.
            return ImpersonationDefType == otherDef.ImpersonationDefType && RuleFunctionDataType == otherDef.RuleFunctionDataType;
        }
    }
}
