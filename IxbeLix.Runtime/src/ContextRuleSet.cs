using System;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents a context rule set that contains field composition rules for the containing container.
    /// </summary>
    public class ContextRuleSet : RuleSet
    {
        internal ContextRuleSet(Guid containerId, IInfo valueInfo, IElementContext tracker) : base(containerId, valueInfo, tracker)
        {
        }

        /// <summary>
        /// Gets a value indicating whether this rule set element is a context rule set.
        /// </summary>
        public override bool IsContext { get { return true; } }

        /// <summary>
        /// Gets the parent element of this rule set element, or <see langword="null"/> if there is none.
        /// </summary>
        /// <remarks>
        /// For a context rule set, this property gets the parent container's parent element.
        /// E.g. If a rule set is attached to the <c>Secondary Applicant</c> GroupField field, then <see cref="RuleSet.Parent"/> will return the <c>Application</c> Entity.
        /// </remarks>
        public override Element Parent
        {
            get
            {
                return GetContextParent(StateElement, Context);
            }
        }

        /// <summary>
        /// Builds the SDK element for the owner of a context container: a collection member when
        /// the owner is a collection, otherwise a field, each typed as entity or complex by the
        /// owner's child container.
        /// </summary>
        internal static Element GetContextParent(IStateElement elementReference, IElementContext context)
        {
            // Find the context parent of the container passed in
            var contextContainer = elementReference.Container;
            var contextContainerInfo = ((IContextContainerInfo)contextContainer.ContainerInfo);
            // The child container is the owner's value and the parent container is where the owner
            // lives; both are read from cached field values, so they reflect state already loaded.
            var contextOwnerChildContainer = ((IStateElement<StateContainer>)contextContainer.GetElement(contextContainerInfo.ContextChildContainerFieldInfo)).GetCachedValue();
            var contextParentContainer = ((IStateElement<StateContainer>)contextContainer.GetElement(contextContainerInfo.ContextParentContainerFieldInfo)).GetCachedValue();
            var contextParentElementInfo = contextContainerInfo.ContextOwner;

            if (contextParentElementInfo.IsCollection)
            {
                var contextMemberParent = contextContainerInfo.ContextOwner;
                CollectionMember collectionMember;
                if (contextOwnerChildContainer.ContainerInfo.ValueClass == ValueClass.EntityContainer)
                {
                    // A throwaway collection wrapper over the parent container is created only so
                    // the member has a parent collection to reference.
                    EntityCollection collectionContext = new EntityCollection(contextParentContainer.ContainerId, contextMemberParent, context);
                    collectionMember = new EntityCollectionMember(contextOwnerChildContainer.ContainerId, contextOwnerChildContainer.ContainerInfo, collectionContext);
                }
                else
                {
                    ComplexCollection collectionContext = new ComplexCollection(contextParentContainer.ContainerId, contextMemberParent, context);
                    collectionMember = new ComplexCollectionMember(contextOwnerChildContainer.ContainerId, contextOwnerChildContainer.ContainerInfo, collectionContext);
                }

                // Single requires exactly one member context tied to this context container, and
                // throws if the member is found in none or several.
                var memberContext = contextOwnerChildContainer.GetParentContexts().OfType<CollectionMemberContext>()
                    .Single(parentContext => parentContext.ContextContainer != null && parentContext.ContextContainer.Equals(contextContainer));

                collectionMember.Initialize(memberContext.Id);
                return collectionMember;
            }

            // For a non-collection owner the field is built on the parent container, with entity
            // versus complex chosen by the owner's value class.
            if (contextOwnerChildContainer.ContainerInfo.ValueClass == ValueClass.EntityContainer)
            {
                return new EntityField(contextParentContainer.ContainerId, contextParentElementInfo, context);
            }
            else
            {
                return new ComplexField(contextParentContainer.ContainerId, contextParentElementInfo, context);

            }
        }
    }
}
