/*
 * Records that a state container sits at a one-based position within a collection element. It
 * builds element id paths from the parent element's paths plus that index. ElementId is built
 * once, on first read, from the parent's cached value, while GetAllElementIds builds its paths
 * again on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State
{
    internal class CollectionMemberContext : IContainerContext
    {
        private readonly CollectionElement _parent;
        private readonly StateContainer _contextContainer;
        private readonly int _id;
        
        private readonly Lazy<string> _elementId;
        /// <summary>
        /// Unlike the other fields, the index can change after construction, through the
        /// OneBasedMemberIndex setter.
        /// </summary>
        private int _oneBasedMemberIndex;

        public CollectionMemberContext(int id, CollectionElement parent, int oneBasedMemberIndex, StateContainer contextContainer)
        {
            _id = id;
            _parent = parent;
            _oneBasedMemberIndex = oneBasedMemberIndex;
            _contextContainer = contextContainer;
            // The lambda reads _oneBasedMemberIndex and the parent's cached element id when
            // ElementId is first read, and the result is kept from then on.
            _elementId = new Lazy<string>(() => ElementIdentifier.FormatCollectionMemberPath(_parent.GetCachedValue().ElementId, _oneBasedMemberIndex));
        }

        public string ElementId => _elementId.Value;

        public IEnumerable<string> GetAllElementIds()
        {
            // One path is produced for each of the parent's element ids, with the current index
            // appended to each.
            return _parent.GetCachedValue().GetAllElementIds()
                .Select(parentPath => ElementIdentifier.FormatCollectionMemberPath(parentPath, _oneBasedMemberIndex));
        }

        public IStateElement Element => _parent;
        public int Id => _id;

        public int OneBasedMemberIndex
        {
            get { return _oneBasedMemberIndex; }
            set { _oneBasedMemberIndex = value; }
        }
        
        public StateContainer ContextContainer => _contextContainer;
        public StateContainerParentContextType ContextType => StateContainerParentContextType.CollectionMember;
    }
}
