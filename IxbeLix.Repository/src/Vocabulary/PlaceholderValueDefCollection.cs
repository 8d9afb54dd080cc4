/*
 * Holds the placeholder choices of one def in a collection typed as PlaceholderValueDef. Each Add
 * helper builds one concrete subtype from its arguments and passes it to the base Add. The indexer
 * casts reads back to PlaceholderValueDef, and typed enumeration wraps the collection in a generic
 * enumerator. The internal constructor passes a parent on to the base collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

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
    public class PlaceholderValueDefCollection : RuleRepositoryDefCollection, IEnumerable<PlaceholderValueDef>
    {
        public PlaceholderValueDefCollection()
        {
        }

        internal PlaceholderValueDefCollection(IParent parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Throws for a data type outside the supported set, through the DataTypeValueDef
        /// constructor.
        /// </summary>
        public void AddDataType(DataType dataType)
        {
            Add(new DataTypeValueDef(dataType));
        }

        public void AddCategory(string categoryName)
        {
            // Adds the def without checking the name, so a null or empty name is accepted here and
            // only reported later by CategoryValueDef validation.
            Add(new CategoryValueDef(categoryName));
        }

        public void AddValueList(string listName, bool treatAsExpressions)
        {
            Add(new ListValueDef(listName, treatAsExpressions));
        }

        public void AddEntity(string entityName)
        {
            Add(new EntityValueDef(entityName));
        }

        public void AddLiteral(string value)
        {
            Add(new LiteralValueDef(value));
        }

        public void AddExpression(string displayText, string expression)
        {
            // Takes the display text first and the expression text second, matching the
            // ExpressionValueDef constructor.
            Add(new ExpressionValueDef(displayText, expression));
        }

        /// <summary>
        /// The getter casts, so a stored item of another type throws InvalidCastException.
        /// </summary>
        public new PlaceholderValueDef this[int index] { get { return (PlaceholderValueDef)base[index]; } set { base[index] = value; } }

        #region IEnumerable<PlaceholderValueDef> Members

        IEnumerator<PlaceholderValueDef> IEnumerable<PlaceholderValueDef>.GetEnumerator()
        {
            // Wraps this collection in the helper enumerator, so a foreach over
            // IEnumerable<PlaceholderValueDef> yields typed items without a cast by the caller.
            return new GenericEnumerator<PlaceholderValueDef>(this);
        }

        #endregion
    }
}
