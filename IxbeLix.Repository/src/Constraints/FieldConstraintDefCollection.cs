/*
 * Typed collection of field constraints over RuleRepositoryDefCollection, casting each add, index
 * lookup and enumeration to FieldConstraintDef. The XmlInclude list names each constraint type so
 * XmlSerializer can write and read them polymorphically; a new constraint subclass has to be added
 * there to serialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlInclude(typeof(BetweenDef))]
    [XmlInclude(typeof(EqualsDef))]
    [XmlInclude(typeof(GreaterThanDef))]
    [XmlInclude(typeof(GreaterThanOrEqualDef))]
    [XmlInclude(typeof(LessThanDef))]
    [XmlInclude(typeof(LessThanOrEqualDef))]
    [XmlInclude(typeof(LimitToValueListDef))]
    [XmlInclude(typeof(MaximumLengthDef))]
    [XmlInclude(typeof(MinimumLengthDef))]
    [XmlInclude(typeof(NotNullDef))]
    [XmlInclude(typeof(NumberOfDigitsDef))]
    [XmlInclude(typeof(NumberOfFractionDigitsDef))]
    [XmlInclude(typeof(PatternMaskDef))]
    [XmlInclude(typeof(WhiteSpaceDef))]
    [XmlInclude(typeof(FieldConstraintDef))]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class FieldConstraintDefCollection : RuleRepositoryDefCollection, IEnumerable<FieldConstraintDef>
    {
        /// <summary>
        /// Public parameterless constructor as XmlSerializer needs, hidden from editors; code that
        /// knows the owner uses the internal one with a parent.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FieldConstraintDefCollection() { }

        internal FieldConstraintDefCollection(IParent parent) : base(parent) { }

        public FieldConstraintDef Add(FieldConstraintDef constraint)
        {
            return (FieldConstraintDef)base.Add(constraint);
        }

        /// <summary>
        /// The typed indexers hide the base ones and cast their results, so a non-constraint entry
        /// throws InvalidCastException on read.
        /// </summary>
        public new FieldConstraintDef this[int index]
        {
            get { return (FieldConstraintDef)base[index]; }
            set { base[index] = value; }
        }

        public new FieldConstraintDef this[string name]
        {
            get { return (FieldConstraintDef)base[name]; }
            set { base[name] = value; }
        }

        public new FieldConstraintDef this[Guid id]
        {
            get { return (FieldConstraintDef)base[id]; }
            set { base[id] = value; }
        }

        #region IEnumerable<FieldConstraintDef> Members
        IEnumerator<FieldConstraintDef> IEnumerable<FieldConstraintDef>.GetEnumerator()
        {
            // Backs foreach over FieldConstraintDef by wrapping this collection in
            // GenericEnumerator.
            return new GenericEnumerator<FieldConstraintDef>(this);
        }
        #endregion
    }
}
