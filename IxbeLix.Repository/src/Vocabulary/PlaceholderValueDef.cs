/*
 * Common base for every placeholder choice. Each subtype declares its kind and display name and
 * may override the rule function data type, which is Void by default. The interface member returns
 * that same virtual property. The XmlInclude list lets the serializer handle all six subtypes
 * through this base type.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Lexicon;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlInclude(typeof(CategoryValueDef))]
    [XmlInclude(typeof(DataTypeValueDef))]
    [XmlInclude(typeof(EntityValueDef))]
    [XmlInclude(typeof(LiteralValueDef))]
    [XmlInclude(typeof(ListValueDef))]
    [XmlInclude(typeof(ExpressionValueDef))]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public abstract class PlaceholderValueDef : RuleRepositoryDefBase, IRuleFunctionDataTypeProvider
    {
        public abstract PlaceholderValueDefType PlaceholderValueDefType { get;}
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual RuleFunctionDataType RuleFunctionDataType { get { return RuleFunctionDataType.Void; } }
        public abstract string DisplayName { get; }

        #region IRuleFunctionDataTypeProvider Members

        /// <summary>
        /// Explicit interface member that forwards to the virtual property, so overrides also apply
        /// through the interface.
        /// </summary>
        RuleFunctionDataType IRuleFunctionDataTypeProvider.RuleFunctionDataType
        {
            get { return RuleFunctionDataType; }
        }

        #endregion
    }
}
