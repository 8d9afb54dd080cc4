/*
 * Filters an engine collection's members with an optional predicate, orders them by a
 * caller-supplied key, and caches the resulting array so repeated GetMembers calls reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Runtime.Engine.State
{
    internal class SortedCollection<TMember, TSort> : FilteredCollection<TMember>
    {
        private readonly Func<CollectionMemberContainer<TMember>, TSort> _sortFunc;

        public SortedCollection(IEngineCollection<TMember> collection, Func<CollectionMemberContainer<TMember>, TSort> sortFunc)
            : base(collection)
        {
            _sortFunc = sortFunc;
        }

        public SortedCollection(IEngineCollection<TMember> collection, Func<CollectionMemberContainer<TMember>, bool> filter, Func<CollectionMemberContainer<TMember>, TSort> sortFunc)
            : base(collection, filter)
        {
            _sortFunc = sortFunc;
        }

        public override IEnumerable<CollectionMemberContainer<TMember>> GetMembers()
        {
            // A non-null Cached skips the filter and the sort entirely.
            if (Cached != null)
                return Cached;
            IEnumerable<CollectionMemberContainer<TMember>> members = Collection.GetMembers();
            if (Filter != null)
                members = members.Where(Filter);
            // OrderBy is stable, so equal keys keep the source order; ToArray fixes the result
            // before caching.
            Cached = members.OrderBy(_sortFunc).ToArray();
            return Cached;
        }
    }
}
