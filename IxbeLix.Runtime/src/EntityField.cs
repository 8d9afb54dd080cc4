using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;

using IxbeLix.Annotations;


using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents a field whose data type is an <see cref="IxbeLix.Runtime.Entity"/> in the runtime object model.
    /// </summary>
    public class EntityField : Field
    {
        /// <summary>
        /// Wraps an entity-typed field; child elements, rule sets and dynamic members resolve
        /// against the entity currently assigned to the field.
        /// </summary>
        internal EntityField(Guid containerId, IInfo valueInfo, IElementContext tracker)
            : base(containerId, valueInfo, tracker)
        {
        }

        internal override string ContextPropertiesKey
        {
            get
            {
                // Keyed by the assigned container id, so context properties follow the entity and
                // are null while the field is empty.
                var container = this.ValueContainer;
                return container == null ? null : container.ContainerId.ToString();
            }
        }

        /// <summary>
        /// Lookup order sets precedence: schema elements win over rule sets, and rule sets win over
        /// classifications with the same name. All matches are case-sensitive.
        /// </summary>
        internal override Element GetChildElement([NotNull] string name)
        {
            // return schema element, rule set or classification, if one exists
            var elements = GetSchemaElements();
            // A null element list means the field holds no entity, so the path cannot go through
            // it.
            if (elements == null) 
                throw IntegrationExceptionFactory.SDKUnableToResolvePath();

            Element element = elements.FirstOrDefault(f => f.Name.Equals(name, StringComparison.Ordinal));

            if (element != null) 
                return element;

            element = RuleSets.FirstOrDefault(r => r.Name.Equals(name, StringComparison.Ordinal));

            if (element != null) 
                return element;
            
            element = Classifications.FirstOrDefault(c => c.DisplayName.Equals(name, StringComparison.Ordinal));

            if (element != null) 
                return element;

            return null;
        }

        internal override IStateElement ContextElement
        {
            get { return this.ContextContainer.GetRootElement(); }
        }

        internal StateContainer ContextContainer
        {
            get
            {
                var container = this.ValueContainer;
                // Single requires exactly one FieldContext for this element on the assigned
                // container and throws otherwise.
                var context = container == null ? null : container.GetParentContexts().OfType<FieldContext>()
                    .Single(ctxt => ctxt.Element.Equals(this.StateElement));
                return context == null ? null : context.ContextContainer;
            }
        }

        internal StateContainer ValueContainer
        {
            // Read through the current scope, frame and value stack, so the result depends on the
            // execution frame the context points to.
            get { return ((ContainerElement)this.StateElement).GetTypedValue(this.Context.Scope, this.Context.FrameId, this.Context.ValueStack); }
        }

        /// <summary>
        /// Calls a public method of the underlying entity object by case-insensitive name; an empty
        /// field, a null object or no match falls back to the base binder.
        /// </summary>
        internal override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            // forward to the entity class if we weren't able to dynamically resolve it already
            if (this.Value.IsNull)
                return base.TryInvokeMember(binder, args, out result);

            object entityObject = this.Value.ToObject();
            if (entityObject == null)
                return base.TryInvokeMember(binder, args, out result);

            // Only a single method matching both the name and the argument count is invoked;
            // otherwise the call falls back to the base binder.
            var candidates = entityObject.GetType().GetMethods().Where(m => m.Name.Equals(binder.Name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Length).ToList();
            MethodInfo method = candidates.Count == 1 ? candidates[0] : null;
            if (method == null)
                return base.TryInvokeMember(binder, args, out result);

            result = method.Invoke(entityObject, args);
            return true;
        }

        internal override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (this.Value.IsNull)
                return base.TryGetMember(binder, out result);

            // All three lookups run before any is returned; a field shadows a collection, and a
            // collection shadows a rule set of the same name.
            var field = this.Fields.SingleOrDefault(f => f.Name.Equals(binder.Name, StringComparison.OrdinalIgnoreCase));
            var collection = this.Collections.SingleOrDefault(c => c.Name.Equals(binder.Name, StringComparison.OrdinalIgnoreCase));
            var ruleSet = this.RuleSets.SingleOrDefault(r => r.Name.Equals(binder.Name, StringComparison.OrdinalIgnoreCase));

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

            return base.TryGetMember(binder, out result);
        }

        internal override bool TrySetMember(SetMemberBinder binder, object value)
        {
            if (!this.Value.IsNull)
            {
                // When the name matches a field of the assigned entity, it is set on the entity,
                // not on this field's own members.
                var field = this.Fields.SingleOrDefault(f => f.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant());
                if (field != null)
                {
                    var elementValue = value as ElementValue;
                    if (elementValue != null)
                    {
                        field.Value = elementValue;
                    }
                    else
                    {
                        // Raw CLR values are wrapped so the target field applies its own
                        // conversion.
                        field.Value = ElementValue.Create(value);
                    }
                    return true;
                }
            }

            // After Value is assigned here, the call still falls through to the base binder, so
            // the base result decides success.
            if (binder.Name.Equals("Value", StringComparison.Ordinal))
            {
                if (value is ElementValue)
                {
                    this.Value = (ElementValue)value;
                }
                else if (value is Entity)
                {
                    this.Value = (Entity)value;
                }
            }
            return base.TrySetMember(binder, value);
        }

        /// <summary>
        /// Gets the collection of <see cref="IxbeLix.Runtime.SchemaChildElement"/> instances that are defined on the entity in this field.
        /// </summary>
        /// <returns>The collection of <see cref="IxbeLix.Runtime.SchemaChildElement"/> instances that are defined on the entity in this field.</returns>
        public override Collection<SchemaChildElement> GetSchemaElements()
        {
            // ValueContainer is checked first so that an empty field returns null instead of
            // failing in ToEntity.
            return this.ValueContainer == null ? null : this.Value.ToEntity().GetSchemaElements();
        }

        /// <summary>
        /// Gets the collection of <see cref="IxbeLix.Runtime.Field"/> instances for the entity in the field.
        /// </summary>
        public override Collection<Field> Fields
        {
            get { return this.ValueContainer == null ? null : this.Value.ToEntity().Fields; }
        }

        /// <summary>
        /// Gets the collection of <see cref="IxbeLix.Runtime.Collection"/> instances for the entity in the field.
        /// </summary>
        public override Collection<Collection> Collections
        {
            get { return this.ValueContainer == null ? null : this.Value.ToEntity().Collections; }
        }

        /// <summary>
        /// Gets the collection of <see cref="IxbeLix.Runtime.RuleSet"/> instances for the entity in the field.
        /// </summary>
        public override Collection<RuleSet> RuleSets
        {
            get
            {
                if (this.ValueContainer == null) 
                    return null;

                // Rule sets defined on the entity's type come first, then those of the context
                // container; each is paired with the container that owns its state element.
                var ruleSetInfos = new List<Tuple<StateContainer, IValueInfo>>();
                ruleSetInfos.AddRange(this.ValueContainer.ContainerInfo.RuleSets.Cast<IValueInfo>().Select(info => new Tuple<StateContainer, IValueInfo>(this.ValueContainer, info)));

                var contextContainer = this.ContextContainer;
                if (contextContainer != null)
                {
                    ruleSetInfos.AddRange(contextContainer.ContainerInfo.RuleSets.Cast<IValueInfo>().Select(info => new Tuple<StateContainer, IValueInfo>(contextContainer, info)));
                }

                // Names are compared in lower case, so rule set lookup by name is
                // case-insensitive.
                return this.GetElements<Tuple<StateContainer, IValueInfo>, RuleSet>(ruleSetInfos, (tuple, name) => tuple.Item2.Name.ToLowerInvariant() == name.ToLowerInvariant(), tuple => tuple.Item1.GetElement(tuple.Item2));
            }
        }

        /// <summary>
        /// Gets the validations of this element.
        /// </summary>
        /// <param name="activeOnly">A flag that determines whether only active validations should be retrieved.</param>
        /// <returns>The collection of validations retrieved.</returns>
        public override Collection<Validation> GetValidations(bool activeOnly)
        {
            // Get validations on the entity
            if (this.ValueContainer == null) 
                return base.GetValidations(activeOnly);
            // Field-level validations are merged with those on the entity's root element and
            // ordered by timestamp, giving one chronological list.
            var validations = base.GetValidations(activeOnly);

            // Get validations on root element of entity.
            var rootValidations = this.RuleSession.GetValidations(activeOnly)
                .Where(v => v.TargetField.Equals(this.ValueContainer.GetRootElement()));

            // Combine
            return new Collection<Validation>(validations.Concat(rootValidations).OrderBy(v => v.Timestamp));
        }

        /// <summary>
        /// Gets the entity data type name of the <see cref="IxbeLix.Runtime.Field"/>.
        /// </summary>
        public string DataTypeEntityName
        {
            get { return ((IFieldInfo)Info).DataType.Name; }
        }

        /// <summary>
        /// Gets the <see cref="IxbeLix.Repository.DataType"/> of the <see cref="IxbeLix.Runtime.Field"/>.
        /// </summary>
        public override DataType DataType
        {
            get { return DataType.Entity; }
        }

        /// <summary>
        /// Initializes a a new entity for the entity field.
        /// </summary>
        /// <returns>The <see cref="IxbeLix.Runtime.Entity"/> instance created.</returns>
        public Entity InitializeWithNewEntity()
        {
            return this.InitializeWithNewEntity(null);
        }

        /// <summary>
        /// Initializes a entity for the entity field using the specified binding value.
        /// </summary>
        /// <param name="boundValue">The binding value of the new entity.</param>
        /// <returns>The <see cref="IxbeLix.Runtime.Entity"/> instance created.</returns>
        public Entity InitializeWithNewEntity(object boundValue)
        {
            if (!IsIdle)
                throw IntegrationExceptionFactory.SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution();

            try
            {
                // The data type of this field's element is used as the entity type, so the new
                // entity always matches the field.
                var containerInfo = (IContainerInfo)StateElement.ElementInfo.DataType;
                var entity = Context.CreateEntity(containerInfo.Name, boundValue, EntityOrigin.NonRootSDK);
                this.Value = entity;
                return entity;
            }
            catch (EngineException e)
            {
                // SDK callers get an InvalidOperationException that wraps the engine's inner
                // cause; engine callers see the original EngineException.
                if (this.IsFromSDK)
                {
                    throw new InvalidOperationException("An error occurred while initializing this Entity field.", e.InnerException);
                }
                throw;
            }
        }

        /// <summary>
        /// Gets or sets the value of the entity in the field.
        /// </summary>
        public override ElementValue Value
        {
            get
            {
                return ElementValue.ForEntityValue(() =>
                {
                    if (!IsConnectedToSession)
                        throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(this.Name, "entity field");

                    if (this.IsFromSDK && !IsIdle)
                        throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();

                    try
                    {
                        var container = this.ValueContainer;
                        // An empty field resolves to a null entity.
                        return container == null ? null : new Entity(container.ContainerId, container.ContainerInfo, Context);
                    }
                    catch (Exception e)
                    {
                        if (this.IsFromSDK)
                        {
                            // SDK failures are logged on the session before they are rethrown, so
                            // the caller still sees the exception.
                            this.RuleSession.LogException(this, e);
                        }
                        throw;
                    }
                }
                    );
            }
            set
            {

                if (!IsConnectedToSession)
                    throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(this.Name, "entity field");

                if (this.IsFromSDK && !IsIdle)
                    throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();

                try
                {
                    StateContainer entityContainer = null;

                    // Null, or a value wrapping null, clears the field; only Entity instances can
                    // be assigned.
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

                    ((ContainerElement)this.StateElement).SetTypedValue(entityContainer, this.Context.Scope, this.Context.FrameId, this.Context.ValueStack);
                }
                catch (Exception e)
                {
                    if (this.IsFromSDK)
                    {
                        this.RuleSession.LogException(this, e);
                    }
                    throw;
                }
            }
        }
    }
}
