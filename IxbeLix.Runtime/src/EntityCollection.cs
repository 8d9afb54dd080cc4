using System;
using System.Collections.Generic;
using System.Linq;

using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents a collection of <see cref="IxbeLix.Runtime.Entity"/> instances in the runtime object model.
    /// </summary>
    public class EntityCollection : Collection
    {
        /// <summary>
        /// Wraps an entity-typed collection; members are built from the collection state container
        /// and each one is bound to the member context recorded for its one-based position.
        /// </summary>
        internal EntityCollection(Guid containerId, IInfo valueInfo, IElementContext tracker)
            : base(containerId, valueInfo, tracker)
        {
        }

        internal override DataType CollectionDataType
        {
            get { return DataType.Entity; }
        }

        /// <summary>
        /// Gets the entity data type name of the <see cref="EntityCollectionMember"/>.
        /// </summary>
        public string MemberDataTypeName
        {
            get { return MemberContainer.Name; }
        }

        /// <summary>
        /// Appends the specified <see cref="IxbeLix.Runtime.Entity"/> to the end of the collection.
        /// </summary>
        /// <param name="entity">The entity to be appended to the end of the collection.</param>
        /// <returns>The member corresponding to the appended entity.</returns>
        public EntityCollectionMember Add(Entity entity)
        {
            // The cast holds only because this class overrides MakeMember to build
            // EntityCollectionMember instances.
            return (EntityCollectionMember)base.Add(entity);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator<CollectionMember> GetEnumerator()
        {
            // A new member wrapper is made for each state member on every enumeration, so wrappers
            // from earlier enumerations are not reused.
            return CollectionContainer.GetMembers()
                .Select(memberContainer => this.MakeMember(memberContainer.MemberValue, memberContainer.OneBasedMemberIndex)).GetEnumerator();
        }

        internal override CollectionMember MakeMember(StateContainer memberContainer, int oneBasedMemberIndex)
        {
            // The member context is matched on both this collection element and the one-based
            // index, because one entity container can sit in several collections or positions.
            CollectionElement element = (CollectionElement)this.StateElement;
            EntityCollectionMember member = new EntityCollectionMember(memberContainer.ContainerId, memberContainer.ContainerInfo, this);
            // Single throws when no matching context exists or when more than one matches, so
            // every enumerated member must have exactly one context for this element and index.
            var context = memberContainer.GetParentContexts().OfType<CollectionMemberContext>()
                .Single(ctxt => ctxt.Element.Equals(element) && ctxt.OneBasedMemberIndex == oneBasedMemberIndex);

            member.Initialize(context.Id);

            return member;
        }
    }
}
