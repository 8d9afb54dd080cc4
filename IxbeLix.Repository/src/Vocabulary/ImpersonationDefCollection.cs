/*
 * Typed collection of impersonation definitions built on the repository's base def collection.
 * Shortcut methods construct data-type or entity impersonations and add them.
 * CompareRuleFunctionDataTypes checks whether two collections match up by definition name and by
 * each pair's kind and rule function data type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    [XmlInclude(typeof(DataTypeImpersonationDef))]
    [XmlInclude(typeof(EntityImpersonationDef))]
    public class ImpersonationDefCollection : RuleRepositoryDefCollection, IEnumerable<ImpersonationDef>
    {
        public ImpersonationDefCollection()
        {
        }

        internal ImpersonationDefCollection(IParent parent)
            : base(parent)
        {
        }

        public void AddDataType(DataType dataType)
        {
            // An unsupported data type throws RuleException in the constructor, before anything is
            // added.
            this.Add(new DataTypeImpersonationDef(dataType));
        }

        public void AddEntity(string entityName)
        {
            this.Add(new EntityImpersonationDef(entityName));
        }

        public ImpersonationDef Add(ImpersonationDef impersonationDef)
        {
            // Returns the same instance it was given, so the caller can keep using it.
            base.Add(impersonationDef);
            return impersonationDef;
        }

        public new ImpersonationDef this[int index]
        { 
            get { return (ImpersonationDef)base[index]; } 
            set { base[index] = value; } 
        }

        IEnumerator<ImpersonationDef> IEnumerable<ImpersonationDef>.GetEnumerator()
        {
            // Explicit implementation gives typed enumeration over the non-generic base.
            return new GenericEnumerator<ImpersonationDef>(this);
        }

        internal bool CompareRuleFunctionDataTypes(ImpersonationDefCollection otherDef)
        {
            // Different counts fail at once without looking at any definition.
            if (Count != otherDef.Count)
            {
                return false;
            }
            foreach(ImpersonationDef definition in this)
            {
                // Pairs are matched by definition Name rather than by position. A name missing
                // from the other collection returns false, as does any pair whose CompareTo fails.
                if (otherDef.Contains(definition.Name))
                {
                    if (!definition.CompareTo((ImpersonationDef)otherDef[definition.Name]))
                        return false;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
