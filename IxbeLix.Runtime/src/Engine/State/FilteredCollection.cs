/*
 * A read-only view over another engine collection that keeps only the members passing a filter.
 * The filtered array is built on the first call to GetMembers and reused on later calls, and
 * Count, GetMember and the first/last lookups all read from it. ModificationId and
 * EnsureMembersUpTo are passed straight to the underlying collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State
{
    internal class FilteredCollection<TMember> : IEngineCollection<TMember>
    {
        protected readonly IEngineCollection<TMember> Collection;
        protected readonly Func<CollectionMemberContainer<TMember>, bool> Filter;
        protected CollectionMemberContainer<TMember>[] Cached;
        
        public int ModificationId => this.Collection.ModificationId;

        /// <summary>
        /// Leaves Filter null; the base GetMembers would then throw ArgumentNullException from
        /// Where, so a subclass that uses this constructor needs its own GetMembers.
        /// </summary>
        protected FilteredCollection(IEngineCollection<TMember> collection)
        {
            this.Collection = collection;
        }

        public FilteredCollection(IEngineCollection<TMember> collection, Func<CollectionMemberContainer<TMember>, bool> filter)
            : this(collection)
        {
            Filter = filter;
        }

        public CollectionElement GetElement()
        {
            return this.Collection.GetElement();
        }
        public void EnsureMembersUpTo(int oneBasedMemberIndex, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            if (oneBasedMemberIndex < 1)
                throw EngineExceptionFactory.CollectionMemberIndexIsLessThanOne(oneBasedMemberIndex.ToString());
            // The index is forwarded unchanged, so it counts members of the underlying collection,
            // not filtered ones.
            this.Collection.EnsureMembersUpTo(oneBasedMemberIndex, scope, frameId, valueStack);
        }

        public int Count => GetMembers().Count();
        public TMember GetMember(int oneBasedMemberIndex)
        {
            if (oneBasedMemberIndex < 1)
                throw EngineExceptionFactory.CollectionMemberIndexIsLessThanOne(oneBasedMemberIndex.ToString());
            // Positions count within the filtered list, not by OneBasedMemberIndex: if members 1
            // to 5 exist and only 2 and 4 pass, GetMember(2) returns member 4; a position past the
            // filtered count makes ElementAt throw.
            return GetMembers().ElementAt(oneBasedMemberIndex - 1).MemberValue;
        }

        public virtual IEnumerable<CollectionMemberContainer<TMember>> GetMembers()
        {
            return Cached ?? (Cached = this.Collection.GetMembers().Where(Filter).ToArray());
        }

        /// <summary>
        /// Returns null when no member passes the filter.
        /// </summary>
        CollectionMemberContainer<TMember> IEngineCollection<TMember>.GetFirstMemberOrDefault()
        {
            return GetMembers().FirstOrDefault();
        }
        CollectionMemberContainer<TMember> IEngineCollection<TMember>.GetLastMemberOrDefault()
        {
            return GetMembers().LastOrDefault();
        }
    }
}
