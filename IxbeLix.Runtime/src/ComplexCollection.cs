using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents a collection that contains <see cref="Complex">Complex</see> members.
    /// </summary>
    public class ComplexCollection : Collection
    {
        internal ComplexCollection(System.Guid containerId, IInfo valueInfo, IElementContext tracker) 
            : base(containerId, valueInfo, tracker)
        {
        }

        internal override DataType CollectionDataType { get { return DataType.Complex; } }

        /// <summary>
        /// Returns enumerator which iterates over each complex member of this complex collection.
        /// </summary>
        /// <returns>Returns enumerator which iterates over each complex member of this collection, in order.</returns>
        
        public override IEnumerator<CollectionMember> GetEnumerator()
        {
            // Members are built lazily as the enumerator advances, in the order the container
            // reports them, and each carries its one-based position so MakeMember can find the
            // matching member context.
            return CollectionContainer.GetMembers().Select(memberContainer => 
                MakeMember(memberContainer.MemberValue, memberContainer.OneBasedMemberIndex))
                .Cast<CollectionMember>().GetEnumerator();
        }
        
        internal override CollectionMember MakeMember(StateContainer member, int oneBasedMemberIndex)
        {
            var elementRef = (CollectionElement)StateElement;
            var memberElement = new ComplexCollectionMember(member.ContainerId, member.ContainerInfo, this);
            // Single throws if this collection has no member context at the given one-based index,
            // or has more than one, so a member container reached from a different collection or
            // position cannot be wrapped here.
            var memberContext = member.GetParentContexts().OfType<CollectionMemberContext>()
                .Single(ctxt => ctxt.Element.Equals(elementRef) && ctxt.OneBasedMemberIndex == oneBasedMemberIndex);
            // The member is bound to the context of this exact collection slot, so the same
            // container held in two collections yields two distinct members.
            memberElement.Initialize(memberContext.Id);
            return memberElement;
        }
    }
}
