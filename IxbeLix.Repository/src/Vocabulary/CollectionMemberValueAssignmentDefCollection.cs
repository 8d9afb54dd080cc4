/*
 * Typed list of member value assignments built on RuleRepositoryDefCollection. The Add overload
 * builds an entry from a name and prototype, and the indexer and generic enumerator cast stored
 * items to CollectionMemberValueAssignmentDef.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class CollectionMemberValueAssignmentDefCollection : RuleRepositoryDefCollection, IEnumerable<CollectionMemberValueAssignmentDef>
    {
        public CollectionMemberValueAssignmentDefCollection() { }
        /// <summary>
        /// Passes the owning parent on to the base collection.
        /// </summary>
        internal CollectionMemberValueAssignmentDefCollection(IParent parent) : base(parent) { }

        public CollectionMemberValueAssignmentDef Add(string memberName, string memberValuePrototype)
        {
            CollectionMemberValueAssignmentDef def = new CollectionMemberValueAssignmentDef(memberName, memberValuePrototype);
            Add(def);
            return def;
        }

        public new CollectionMemberValueAssignmentDef this[int index]
        {
            // The cast throws InvalidCastException if the slot holds another def type.
            get { return (CollectionMemberValueAssignmentDef)base[index]; }
            set { base[index] = value; }
        }

        IEnumerator<CollectionMemberValueAssignmentDef> IEnumerable<CollectionMemberValueAssignmentDef>.GetEnumerator()
        {
            return new GenericEnumerator<CollectionMemberValueAssignmentDef>(this);
        }
    }
}
