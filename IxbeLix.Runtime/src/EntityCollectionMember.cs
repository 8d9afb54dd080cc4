using System;
using System.Linq;

using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents an item in a collection of <see cref="IxbeLix.Runtime.Entity"/> instances.
    /// </summary>
    public class EntityCollectionMember : CollectionMember
    {
        /// <summary>
        /// Wraps one position of an entity collection; its value is the entity container held at
        /// that position, not a copy of it.
        /// </summary>
        internal EntityCollectionMember(Guid containerId, IInfo valueInfo, EntityCollection parent)
            : base(containerId, valueInfo, parent)
        {
        }

        internal override IStateElement ContextElement
        {
            get { return this.MemberContainer.GetRootElement(); }
        }

        /// <summary>
        /// Gets the elements of a specified <see cref="IxbeLix.Runtime.Entity"/> instance.
        /// </summary>
        /// <returns>A collection of <see cref="IxbeLix.Runtime.SchemaChildElement"/> instances representing the elements of the entity.</returns>
        public override Collection<SchemaChildElement> GetSchemaElements()
        {
            return this.Value.ToEntity().GetSchemaElements();
        }

        /// <summary>
        /// Gets the collection of <see cref="IxbeLix.Runtime.Field"/> instances for the entity in the member.
        /// </summary>
        public override Collection<Field> Fields
        {
            get { return this.Value.ToEntity().Fields; }
        }

        /// <summary>
        /// Gets the collection of <see cref="IxbeLix.Runtime.Collection"/> instances for the entity in the member.
        /// </summary>
        public override Collection<Collection> Collections
        {
            get { return this.Value.ToEntity().Collections; }
        }

        /// <summary>
        /// Gets or sets the value of this specific item in the rule element.
        /// </summary>
        public override ElementValue Value
        {
            get
            {
                return ElementValue.ForEntityValue(() =>
                {
                    // The checks run when the deferred entity is resolved, not when Value is read,
                    // so a stale or busy session fails at first use of the entity.
                    if (!IsConnectedToSession)
                        throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(this.Name, "entity collection member");

                    if (this.IsFromSDK && !IsIdle)
                        throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();

                    return new Entity(this.MemberContainer.ContainerId, MemberContainer.ContainerInfo, this.Context);
                });
            }
            set
            {
                if (!IsConnectedToSession)
                    throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(this.Name, "entity collection member");

                if (this.IsFromSDK && !IsIdle)
                    throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();

                // A null value, or one that wraps null, clears the slot; any other non-entity
                // value is rejected before state changes.
                StateContainer newValue = null;

                if (value != null && value.GetValue(false) != null)
                {
                    Entity entity = value.GetValue(false) as Entity;
                    if (entity != null)
                    {
                        newValue = entity.Container;
                    }
                    else
                    {
                        throw IntegrationExceptionFactory.SDKAssignedValueIsNotAnEntity();
                    }
                }

                // The index is captured before Set so the context lookup below uses the position
                // that was written.
                var memberIndex = this.CollectionMemberIndex;
                ((Collection)this.Parent).CollectionContainer.Set(this.CollectionMemberIndex, newValue, this.Context.Scope, this.Context.FrameId, this.Context.ValueStack);

                // A cleared slot keeps the old container id and context binding.
                if (newValue == null)
                    return;

                // Rebinding the container id makes later reads of this wrapper resolve the newly
                // assigned entity.
                this._containerId = newValue.ContainerId;

                // SingleOrDefault tolerates a missing context and leaves the old context id in
                // place, but it throws if several contexts match this element and index.
                CollectionMemberContext context = newValue.GetParentContexts().OfType<CollectionMemberContext>()
                    .SingleOrDefault(c => c.Element.Equals(this.Parent.StateElement) && c.OneBasedMemberIndex == memberIndex);

                if (context != null)
                    this.Initialize(context.Id);
            }
        }

        /// <summary>
        /// Initializes a a new entity for the entity collection member.
        /// </summary>
        /// <returns>The <see cref="IxbeLix.Runtime.Entity"/> instance created.</returns>
        public Entity InitializeWithNewEntity()
        {
            return this.InitializeWithNewEntity(null);
        }

        /// <summary>
        /// Initializes a entity for the entity collection member using the specified binding value.
        /// </summary>
        /// <param name="boundValue">The binding value of the new entity.</param>
        /// <returns>The <see cref="IxbeLix.Runtime.Entity"/> instance created.</returns>
        public Entity InitializeWithNewEntity(object boundValue)
        {
            // This check applies to every caller, not only SDK callers, unlike the guards on
            // Value.
            if (!IsIdle)
                throw IntegrationExceptionFactory.SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution();

            var type = ((EntityCollection)Parent).MemberDataTypeName;
            // The entity type comes from the parent collection's member data type, so the new
            // entity always matches the collection.
            var entity = Context.CreateEntity(type, boundValue, EntityOrigin.NonRootSDK);
            Value = entity;
            return entity;
        }

        /// <summary>
        /// Returns the string value of the member.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty slot prints as an empty string instead of throwing on ToEntity.
            return Value.IsNull ? string.Empty : Value.ToEntity().ElementId;
        }
    }
}
