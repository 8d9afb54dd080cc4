/*
 * Exposes a rule set parameter whose value is an entity, both as a typed SDK property and through
 * dynamic member access. The Value getter checks that the element is still connected to the
 * session and that SDK callers act only while the engine is idle. It then reads the parameter's
 * element from its holder container using the context's scope, frame and value stack. When the
 * parameter is marked to auto-create and holds nothing, it builds a root-origin child container
 * and stores it first. The setter runs the same checks and stores the entity's container, or null.
 * ValueContainer, GetChildElement and the dynamic members all read the entity through Value, so
 * they are bound by the same checks.
 */
using System;
using System.Dynamic;
using System.Linq;

using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents a parameter whose data type is an <see cref="IxbeLix.Runtime.Entity"/> in the runtime object model.
    /// </summary>
    public class EntityRuleSetParameter : RuleSetParameter
    {
        internal EntityRuleSetParameter(Guid containerId, IInfo valueInfo, IElementContext tracker)
            : base(containerId, valueInfo, tracker)
        {
        }

        internal override Element GetChildElement(string name)
        {
            var entity = this.Value.ToEntity();
            // The entity's own child lookup wins. The base lookup runs only when there is no
            // entity, or when the entity finds no child with that name.
            return (entity != null ? entity.GetChildElement(name) : null) ?? base.GetChildElement(name);
        }

        /// <summary>
        /// Gets or sets the value of the entity in the parameter.
        /// </summary>
        public override ElementValue Value
        {
            get
            {
                // The session checks and the container read sit inside the delegate handed to
                // ForEntityValue, rather than running directly in the property getter.
                return ElementValue.ForEntityValue(() =>
                {
                    if (!IsConnectedToSession)
                        throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(this.Name, "entity variable");

                    // Only SDK callers are blocked while the engine is busy; non-SDK access skips
                    // this check.
                    if (this.IsFromSDK && !IsIdle)
                        throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();

                    var holderContainer = StateElement.Container;
                    var valueContainer = (StateContainer) holderContainer.GetElement((IValueInfo)Info).GetValue(Context.Scope, Context.FrameId, Context.ValueStack);

                    // The new container is created under the holder, marked as a root origin, and
                    // written back to the element. Later reads then find it instead of creating
                    // another container.
                    if (((RuleSetParameterInfo)Info).AutoCreate && valueContainer == null)
                    {
                        valueContainer = holderContainer.CreateChildContainer((IValueInfo)Info, null, Context.Scope,
                            Context.FrameId);
                        valueContainer.SetRootOrigin();
                        this.StateElement.SetValue(valueContainer, this.Context.Scope, this.Context.FrameId, this.Context.ValueStack);
                    }

                    if (valueContainer != null)
                    {
                        return new Entity(valueContainer.ContainerId, valueContainer.ContainerInfo, Context);
                    }

                    // With no stored value and auto-create off, the parameter resolves to a null
                    // entity.
                    return null;
                });
            }
            set
            {
                if (!IsConnectedToSession)
                    throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(this.Name, "entity ruleset parameter");

                if (this.IsFromSDK && !IsIdle)
                    throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();

                StateContainer entityContainer = null;

                // A null ElementValue, or one wrapping null, clears the parameter. Any non-Entity
                // value throws before any state is written.
                if (value != null && value.GetValue(false) != null)
                {
                    object objValue = value.GetValue(false);
                    if (objValue is Entity)
                    {
                        entityContainer = (objValue as Entity).Container;
                    }
                    else
                    {
                        throw IntegrationExceptionFactory.SDKAssignedValueIsNotAnEntity();
                    }
                }

                this.StateElement.SetValue(entityContainer, this.Context.Scope, this.Context.FrameId, this.Context.ValueStack);
            }
        }

        internal StateContainer ValueContainer
        {
            get
            {
                // Returns null when the parameter holds no entity.
                var valueEntity = Value.ToEntity();

                if (valueEntity != null)
                    return valueEntity.Container;

                return null;
            }
        }

        /// <summary>
        /// Gets the entity data type name of the <see cref="IxbeLix.Runtime.RuleSetParameter"/>.
        /// </summary>
        public string DataTypeEntityName
        {
            get { return ((IRuleSetParameterInfo)Info).DataType.Name; }
        }

        /// <summary>
        /// Gets the <see cref="IxbeLix.Repository.DataType"/> of the <see cref="IxbeLix.Runtime.RuleSetParameter"/>.
        /// </summary>
        public override DataType DataType
        {
            get { return DataType.Entity; }
        }

        internal override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            var entity = Value.ToEntity();

            if (entity != null)
            {
                // Names are matched case-insensitively, so a binder name of "total" finds a field
                // called "Total". SingleOrDefault throws when two names differ only by case. If a
                // field, a collection and a rule set share a name, the field wins, then the
                // collection.
                var field = entity.Fields
                    .SingleOrDefault(f => f.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant());
                var collection = entity.Collections
                    .SingleOrDefault(c => c.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant());
                var ruleSet = entity.RuleSets
                    .SingleOrDefault(r => r.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant());

                if (field != null)
                {
                    result = field;
                    return true;
                }
                if (collection != null)
                {
                    result = collection;
                    return true;
                }
                if (ruleSet != null)
                {
                    result = ruleSet;
                    return true;
                }
            }

            return base.TryGetMember(binder, out result);
        }

        internal override bool TrySetMember(SetMemberBinder binder, object value)
        {
            var entity = Value.ToEntity();

            if (entity != null)
            {
                // A matching field takes precedence over everything else. Raw values are wrapped
                // with ElementValue.Create before assignment.
                var field = entity.Fields
                    .SingleOrDefault(f => f.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant());

                if (field != null)
                {
                    field.Value = value is ElementValue ? (ElementValue)value : ElementValue.Create(value);
                    return true;
                }
            }

            // "Value" is treated as the parameter itself only when the entity has no field of that
            // name. Other value types fall through to the base binder.
            if (binder.Name == "Value")
            {
                if (value is ElementValue)
                {
                    Value = (ElementValue)value;
                    return true;
                }
                if (value is Entity)
                {
                    Value = ElementValue.ForEntityValue(() => (Entity) value);
                    return true;
                }
            }

            return base.TrySetMember(binder, value);
        }
    }
}
